/*
 * Queues analytical nodes, bars and panels to be added, modified or removed, then applies them to
 * a Robot structure in one SyncObjects pass. It also reads the structure back as analytical
 * objects and as label groups. The three *ToSync methods queue an item only while CanSync is true.
 * SyncObjects deletes panels and bars, adds nodes and bars through a cache, creates panels,
 * applies modifications and deletes nodes last, logging each mismatch. With CanSync set, it
 * empties all three queues afterwards whether or not a step failed. GetCurrentModel wraps Robot
 * nodes, bars and contour objects in the nested Point, Line and Panel classes.
 */
using Util = DynamoSimulation.Util;
using RobotOM;

namespace DynamoSimRSASync.Utils
{
	/// <summary>
	/// Holds the Robot servers passed in by the caller and three pending-change queues, which are
	/// the only state shared between the queueing methods and SyncObjects.
	/// </summary>
	class ObjectUtils: IDisposable, DynamoSimInterfaces.Utils.IObjectUtils
	{
		#region internal members
		internal RobotStructure RSAStructure;
		internal RobotNodeServer RSANodes;
		internal RobotBarServer RSABars;
		internal RobotObjObjectServer RSAObjects;
		internal SyncHelpers Helpers;

		#endregion internal members

		/// <summary>
		/// Pending queues accept any IAnalyticalObject, but SyncObjects acts only on items that are
		/// IAnalyticalNode, IAnalyticalBar or IAnalyticalPanel, filtered with OfType; other types
		/// are silently dropped when the queues are cleared.
		/// </summary>
		List<DynamoSimInterfaces.Model.IAnalyticalObject> ElementsToAdd;
		List<DynamoSimInterfaces.Model.IAnalyticalObject> ElementsToModify;
		List<DynamoSimInterfaces.Model.IAnalyticalObject> ElementsToRemove;

		/// <summary>
		/// Gates both queueing and SyncObjects; it starts false, so nothing is queued or synced
		/// until a caller enables it.
		/// </summary>
		public bool CanSync { get ; set ; } = false;

        #region internal methods

        internal ObjectUtils(RobotStructure rsaStructure, RobotNodeServer rsaNodes, RobotBarServer rsaBars, RobotObjObjectServer rsaObjects, SyncHelpers helpers)
        {
			RSAStructure = rsaStructure;
			RSANodes = rsaNodes;
			RSABars = rsaBars;
			RSAObjects = rsaObjects;
			Helpers = helpers;
			ElementsToAdd = new List<DynamoSimInterfaces.Model.IAnalyticalObject>();
			ElementsToModify = new List<DynamoSimInterfaces.Model.IAnalyticalObject>();
			ElementsToRemove = new List<DynamoSimInterfaces.Model.IAnalyticalObject>();
		}


		#endregion internal methods

		/// <summary>
		/// Returns null when Robot is not running; otherwise it maps each analytical interface type
		/// to the next free number of the matching server, with panels taking theirs from the
		/// object server.
		/// </summary>
		public Dictionary<Type, int> GetNextFreeID()
		{
			if (!SyncRSACore.IsRSARunning()) return null;
			return new Dictionary<Type, int>() {
			{ typeof(DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalNode), RSANodes.FreeNumber },
			{ typeof(DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalBar), RSABars.FreeNumber },
			{ typeof(DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalPanel), RSAObjects.FreeNumber }
			};
		}

		/// <summary>
		/// Robot collections are 1-based, so each loop runs from 1 to Count inclusive; items that
		/// do not cast to the expected Robot type are skipped.
		/// </summary>
		public List<DynamoSimInterfaces.Model.IAnalyticalObject> GetCurrentModel()
		{
			var result = new List<DynamoSimInterfaces.Model.IAnalyticalObject>();

			var nodes = RSANodes.GetAll();
			for (int i = 1; i < nodes.Count + 1; i++)
			{
				if (nodes.Get(i) is RobotNode node)
				{
					result.Add(new Point(node));
				}
			}

			var bars = RSABars.GetAll();
			for (int i = 1; i < bars.Count + 1; i++)
			{
				if (bars.Get(i) is RobotBar line)
				{
					result.Add(new Line(line));
				}
			}

			var objs = RSAObjects.GetAll();
			for (int i = 1; i < objs.Count + 1; i++)
			{
				if (objs.Get(i) is RobotObjObject obj)
				{
					// Only objects whose main geometry is a contour become panels; any other
					// object geometry is left out of the result.
					if (obj.Main.Geometry is RobotGeoContour)
					{
						if (objs.Get(i) is RobotObjObject panel)
						{
							result.Add(new Panel(panel));
						}
					}
				}
			}


			return result;
		}

		/// <summary>
		/// Result is keyed by the integer value of the label type, then by label name, giving the
		/// numbers of elements carrying that label, e.g. two bars 4 and 9 both labelled with the
		/// same section give one entry whose list is [4, 9].
		/// </summary>
		public Dictionary<int, Dictionary<string, List<int>>> GetCurrentLabels()
		{
			var labels = new Dictionary<int, Dictionary<string, List<int>>>();
			List<Tuple<IRobotLabelType,IRobotCollection>> datacollections = [
				new(IRobotLabelType.I_LT_NODE_ATTRIBS, RSANodes.GetAll()),
				new(IRobotLabelType.I_LT_BAR_ATTRIBS, RSABars.GetAll()),
				new(IRobotLabelType.I_LT_OBJECT_ATTRIBUTES, RSAObjects.GetAll())
				];

			foreach (var (dataType, dataCollection) in datacollections)
			{
				labels[(int)dataType] = new Dictionary<string, List<int>>();
				for (int i = 1; i < dataCollection.Count + 1; i++)
				{
					if (dataCollection.Get(i) is IRobotDataObject element)
					{
						// Elements without a label of this type are skipped, so a label type with
						// no labelled elements still gets an empty inner dictionary.
						if (element.HasLabel(dataType) != 0)
						{
							addLabelelement(element.GetLabelName(dataType),element.Number, labels[(int)dataType]);
						}
					}
				}
			}
			return labels;
		}


		/// <summary>
		/// Creates the list the first time a name is seen and appends afterwards; duplicate ids are
		/// kept.
		/// </summary>
		void addLabelelement(string labelName, int id, Dictionary<string, List<int>> ids4label)
		{
			if (!ids4label.ContainsKey(labelName))
			{
				ids4label[labelName] = new List<int>();
			}
			ids4label[labelName].Add(id);
		}



		/// <summary>
		/// Returns false without touching the queues when CanSync is false; otherwise runs every
		/// step in fixed order and returns true only if no step logged a problem.
		/// </summary>
		public bool SyncObjects()
		{
			if (!CanSync) return false;

			// One log object is reused across steps; its category, type and ids are overwritten
			// before each AddLog, and clones are logged so later edits do not change earlier
			// entries.
			var error = new Util.Logger.Log(Util.Logger.Log.LogType.Info,Util.Logger.Log.LogCategory.Undefined);
			error.Type = Util.Logger.Log.LogType.Error;

			bool errorFound = false;
			try
			{
				error.Category = Util.Logger.Log.LogCategory.Sync;
				error.Type = Util.Logger.Log.LogType.Warning;

				#region Remove elements

				// Remove objects
				var ids = ElementsToRemove.OfType<DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalPanel>().OrderByDescending(item => item.Id).Select(item => item.Id).ToList();

				// A count mismatch between queued ids and the selection triggers a check that
				// logs, as a warning, each queued id the object server reports as nonexistent;
				// e.g. queued panels 7, 5 and 3 with 5 missing give a warning listing 5.
				var selection = Helpers.SetObjectsSelection(ids);
				if (ids.Count != selection.Count)
				{
					error.ElementType = Util.Logger.Log.LogElementType.Object;
					foreach (int id in ids)
					{
						if (RSAObjects.Exist(id) == 0) error.ElementIds.Add(id);
					}

					error.Text = DynamoSimRSASync.Properties.Resources.Error0030 + " " + DynamoSimRSASync.Properties.Resources.Error0034;

					Util.Logger.Logger.Instance.AddLog(error.Clone() as Util.Logger.Log);
					error.ElementIds.Clear();
					errorFound = true;
				}

				// Deletion still runs after a mismatch, for whatever the selection holds.
				RSAObjects.DeleteMany(selection);

				// Remove bars
				ids = ElementsToRemove.OfType<DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalBar>().OrderByDescending(item => item.Id).Select(item => item.Id).ToList();

				selection = Helpers.SetBarsSelection(ids);
				if (ids.Count != selection.Count)
				{
					error.ElementType = Util.Logger.Log.LogElementType.Bar;
					foreach (int id in ids)
					{
						if (RSABars.Exist(id) == 0) error.ElementIds.Add(id);
					}
					error.Text = DynamoSimRSASync.Properties.Resources.Error0030 + " " + DynamoSimRSASync.Properties.Resources.Error0033;

					Util.Logger.Logger.Instance.AddLog(error.Clone() as Util.Logger.Log);
					errorFound = true;
				}

				RSABars.DeleteMany(selection);

				// Add nodes
				error = new Util.Logger.Log(Util.Logger.Log.LogType.Info, Util.Logger.Log.LogCategory.Undefined);
				error.Category = Util.Logger.Log.LogCategory.Model;
				error.Type = Util.Logger.Log.LogType.Error;
				// Nodes go into the cache before bars, both ordered by Id, and bars refer to nodes
				// only by number, so a bar's end nodes must exist in the structure or in the same
				// cache.
				var cache = RSAStructure.CreateCache();

				var nodes2add = ElementsToAdd.OfType<DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalNode>().OrderBy(item => item.Id);
				foreach (var node in nodes2add)
					cache.AddNode(node.Id, node.X, node.Y, node.Z);

				var bars2add = ElementsToAdd.OfType<DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalBar>().OrderBy(item => item.Id);
				foreach (var bar in bars2add)
					cache.AddBar(bar.Id, bar.IStartNode.Id, bar.IEndNode.Id, "", "", 0);

				// The apply result lists the bar and node numbers actually created; comparing its
				// counts with the queued counts detects failures.
				var result = RSAStructure.ApplyCache(cache);

				// bars2add and nodes2add are lazy queries, so Count() and the loops below run
				// the query again.
				if (result.Bars.Count != bars2add.Count())
				{
					// Collects created bar numbers so each queued bar missing from them can be
					// logged; e.g. queued bars 10, 11 and 12 with only 10 and 12 created logs 11.
					var existingBars = new List<int>();

					for (int i = 1; i <= result.Bars.Count; i++)
					{
						existingBars.Add(result.Bars.Get(i));
							
					}
					foreach (var bar in bars2add)
						if (existingBars.IndexOf(bar.Id) < 0) error.ElementIds.Add(bar.Id);

					error.ElementType = Util.Logger.Log.LogElementType.Bar;
					error.Text = DynamoSimRSASync.Properties.Resources.Error0031 + " " + DynamoSimRSASync.Properties.Resources.Error0033;

					Util.Logger.Logger.Instance.AddLog(error.Clone() as Util.Logger.Log);
					error.ElementIds.Clear();
					errorFound = true;
				}

				if (result.Nodes.Count != nodes2add.Count())
				{
					var existingNodes = new List<int>();

					for (int i = 1; i <= result.Nodes.Count; i++)
					{
						existingNodes.Add(result.Nodes.Get(i));
					}

					foreach (var node in nodes2add)
					{
						if (existingNodes.IndexOf(node.Id) < 0) error.ElementIds.Add(node.Id);
					}

					error.ElementType = Util.Logger.Log.LogElementType.Node;
					error.Text = DynamoSimRSASync.Properties.Resources.Error0031 +" "+ DynamoSimRSASync.Properties.Resources.Error0035;

					Util.Logger.Logger.Instance.AddLog(error.Clone() as Util.Logger.Log);

					error.ElementIds.Clear();
					errorFound = true;
				}

				// Add objects
				foreach (var panel in ElementsToAdd.OfType<DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalPanel>().OrderBy(item => item.Id))
				{
					// Point arrays are 1-based, so the index starts at 1 and the size equals the
					// contour node count.
					var arrPoints = new RobotPointsArray();
					arrPoints.SetSize(panel.IContourNodes.Count);

					int index = 1;
					foreach (var node in panel.IContourNodes)
					{
						arrPoints.Set(index, node.X, node.Y, node.Z);
						index++;
					}

					RSAObjects.CreateContour(panel.Id, arrPoints);

					// A panel is confirmed by fetching it back; if found it is marked meshed and
					// initialized, otherwise its id is collected for the object error logged
					// below.
					if(RSAObjects.Get(panel.Id) is RobotObjObject obj)
                    {
						obj.Main.Attribs.Meshed = 1;
						obj.Initialize();
                    }
					else
						error.ElementIds.Add(panel.Id);
				}

				if (error.ElementIds.Count > 0)
				{
					error.ElementType = Util.Logger.Log.LogElementType.Object;
					error.Text = DynamoSimRSASync.Properties.Resources.Error0031 + " "+ DynamoSimRSASync.Properties.Resources.Error0034;

					Util.Logger.Logger.Instance.AddLog(error.Clone() as Util.Logger.Log);
					error.ElementIds.Clear();
					errorFound = true;
				}


				#endregion Remove elements

				#region Modify elements


				// ElementIds is empty here because every earlier block that logged cleared it;
				// only category and type need resetting for the modification errors.
				error.Category = Util.Logger.Log.LogCategory.Modified;
				error.Type = Util.Logger.Log.LogType.Error;

				// Modify Nodes
				foreach (var node in ElementsToModify.OfType<DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalNode>())
				{
					// Ids that no longer exist in the structure are collected for one error per
					// element type and skipped.
					if (RSANodes.Exist(node.Id) == 0)
					{
						error.ElementIds.Add(node.Id);
						continue;
					}

					if (RSANodes.Get(node.Id) is RobotNode robotNode)
					{
						robotNode.X = node.X;
						robotNode.Y = node.Y;
						robotNode.Z = node.Z;
					}
				}

				if (error.ElementIds.Count > 0)
				{
					error.ElementType = Util.Logger.Log.LogElementType.Node;
					error.Text = DynamoSimRSASync.Properties.Resources.Error0032 + " "+ DynamoSimRSASync.Properties.Resources.Error0027;

					Util.Logger.Logger.Instance.AddLog(error.Clone() as Util.Logger.Log);
					error.ElementIds.Clear();
					errorFound = true;
				}

				// Modify Bars
				foreach (var bar in ElementsToModify.OfType<DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalBar>())
				{
					if (RSABars.Exist(bar.Id) == 0)
					{
						error.ElementIds.Add(bar.Id);
						continue;
					}

					if (RSABars.Get(bar.Id) is RobotBar robotBar)
					{
						// Only the end-node references change; the bar keeps its number and other
						// attributes.
						robotBar.StartNode = bar.IStartNode.Id;
						robotBar.EndNode = bar.IEndNode.Id;
					}
				}

				if (error.ElementIds.Count > 0)
				{
					error.ElementType = Util.Logger.Log.LogElementType.Bar;
					error.Text = DynamoSimRSASync.Properties.Resources.Error0032 + " "+ DynamoSimRSASync.Properties.Resources.Error0028;

					Util.Logger.Logger.Instance.AddLog(error.Clone() as Util.Logger.Log);
					error.ElementIds.Clear();
					errorFound = true;
				}

				// Modify Objects
				foreach (var panel in ElementsToModify.OfType<DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalPanel>())
				{
					if (RSAObjects.Exist(panel.Id) == 0)
					{
						error.ElementIds.Add(panel.Id);
						continue;
					}

					if (RSAObjects.Get(panel.Id) is RobotObjObject robotObject)
					{
						// The cast expects contour geometry; any other geometry throws, which ends
						// the whole sync in the catch block.
						var robotContour = (RobotGeoContour)robotObject.Main.Geometry;
						// The contour is cleared and rebuilt in IContourNodes order with one line
						// segment per node, each given only its start point P1.
						robotContour.Clear();

						foreach(var node in panel.IContourNodes)
                        {
							var robotPoint = new RobotGeoPoint3D();
							robotPoint.Set(node.X, node.Y, node.Z);
							var robotSegment = new RobotGeoSegmentLine();
							robotSegment.P1 = robotPoint;
                            robotContour.Add(robotSegment);
						}

						robotObject.Main.Attribs.Meshed = 1;
						robotObject.Initialize();
					}
				}


				if (error.ElementIds.Count > 0)
				{
					error.ElementType = Util.Logger.Log.LogElementType.Object;
					error.Text = DynamoSimRSASync.Properties.Resources.Error0032 + " "+ DynamoSimRSASync.Properties.Resources.Error0029;

					Util.Logger.Logger.Instance.AddLog(error.Clone() as Util.Logger.Log);
					error.ElementIds.Clear();
					errorFound = true;
				}

				#endregion Modify elements

				// Remove elements

				// Remove nodes
				ids = ElementsToRemove.OfType<DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalNode>().OrderByDescending(item => item.Id).Select(item => item.Id).ToList();

				// Nodes are deleted only at the end, after panel and bar removal, additions and
				// modifications; the log's category and type are set back to Sync and Warning
				// because the modify steps left them as Modified and Error.
				selection = Helpers.SetNodesSelection(ids);
				if (ids.Count != selection.Count)
				{
					error.Category = Util.Logger.Log.LogCategory.Sync;
					error.ElementType = Util.Logger.Log.LogElementType.Node;
					error.Type = Util.Logger.Log.LogType.Warning;
					foreach (int id in ids)
					{
						if(RSANodes.Exist(id)==0)error.ElementIds.Add(id);
					}
					error.Text = DynamoSimRSASync.Properties.Resources.Error0030 + " "+ DynamoSimRSASync.Properties.Resources.Error0035;

					Util.Logger.Logger.Instance.AddLog(error.Clone() as Util.Logger.Log);
					errorFound = true;
				}
				RSANodes.DeleteMany(selection);

				#region Add elements


				#endregion Add elements
			}
			catch (Exception ex)
			{
				// Any exception stops the remaining steps; the log is reused with its text built
				// from the exception message and the method name and is added directly, not
				// cloned.
				error.Category = Util.Logger.Log.LogCategory.Undefined;
				error.ElementType = Util.Logger.Log.LogElementType.Undefined;
				error.Type = Util.Logger.Log.LogType.Error;
				error.Text = string.Format( DynamoSimRSASync.Properties.Resources.ErrorUnknown, ex.Message, "ObjectUtils SyncObjects()");
				Util.Logger.Logger.Instance.AddLog(error);
				errorFound = true;
			}

			// Queues are emptied even after errors, so failed items must be queued again by the
			// caller before another sync.
			ElementsToAdd.Clear();
			ElementsToModify.Clear();
			ElementsToRemove.Clear();
			return !errorFound;
		}


		/// <summary>
		/// Queues without checking for duplicates; returns false and queues nothing while CanSync
		/// is false, and the same holds for the modify and remove methods.
		/// </summary>
		public bool AddAnalyticalObjectToSync(DynamoSimInterfaces.Model.IAnalyticalObject item)
		{
			if (!CanSync) return false;
			ElementsToAdd.Add(item);
			return true;
		}
		public bool ModifyAnalyticalObjectToSync(DynamoSimInterfaces.Model.IAnalyticalObject item)
		{
			if (!CanSync) return false;

			ElementsToModify.Add(item);
			return true;
		}

		public bool RemoveAnalyticalObjectToSync(DynamoSimInterfaces.Model.IAnalyticalObject item)
		{
			if (!CanSync) return false;

			ElementsToRemove.Add(item);
			return true;

		}


		#region Implementation of IDisposable

		public void Dispose()
		{
			Dispose(true);
		}
		/// <summary>
		/// Same effect as Dispose: only the queues are emptied and the lists stay allocated, so the
		/// object remains usable afterwards.
		/// </summary>
		public void Clear()
		{
			Dispose(true);
		}
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				ElementsToAdd.Clear();
				ElementsToModify.Clear();
				ElementsToRemove.Clear();
			}
		}


		#endregion Implementation of IDisposable


		#region internal classes 

		/// <summary>
		/// Read-only snapshot of a node; the id-only constructor leaves coordinates as NaN, which
		/// Line uses for end nodes known only by number.
		/// </summary>
		class Point: DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalNode
        {
            internal Point(int id)
            {
				Id = id;
				X = double.NaN;
				Y = double.NaN;
				Z = double.NaN;
			}

            internal Point(RobotNode source)
            {
                Id = source.Number;
                X = source.X;
                Y = source.Y;
                Z = source.Z;
            }
            internal Point(RobotGeoPoint3D source)
            {
                // Contour points are not tied to a node number, so their id is -1.
                Id = -1;
                X = source.X;
                Y = source.Y;
                Z = source.Z;
            }
            public int Id { get; set; }
            public double X { get; set; }
            public double Y { get; set; }
            public double Z { get; set; }
        }
		class Line: DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalBar
        {
            internal Line(RobotBar source)
            {
                Id = source.Number;
                IStartNode = new Point(source.StartNode);
                IEndNode = new Point(source.EndNode);
            }

            public int Id { get; set; }
            public DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalNode IStartNode { get; set; }
            public DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalNode IEndNode { get; set; }
        }
		class Panel: DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalPanel
		{
			internal Panel(RobotObjObject source) 
			{
				Id = source.Number;
				IContourNodes = new List<DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalNode>();

				var edges = source.Main.Edges;

				for (int i = 1; i < edges.Count + 1; i++)
				{
					if (edges.Get(i) is RobotObjEdge edge)
					{
						// Reads path points 1 through Count-1 of each edge, leaving out each
						// path's last point.
						for (int j = 1; j < edge.Path.Count; j++)
						{
							if (edge.Path.Get(j) is RobotGeoPoint3D point)
							{
								IContourNodes.Add(new Point(point));
							}
						}
					}
				}
			}

			public int Id { get; set; }
			public List<DynamoSimInterfaces.Model.AnalyticalObjects.IAnalyticalNode> IContourNodes { get; set; }
		}


		#endregion internal classes

	}
}
