/*
 * Runs xUnit tests of the sync engine (SyncRSACore) against a host process launched from a
 * directory found by walking up from the test output folder. For each test, HostTests opens a new
 * space-frame project through a RobotApplication and builds an engine with syncing switched on.
 * The tests queue objects, labels, loads or stored results, call SyncAll, and then check the host
 * through its object model and through the Logger entries added since the test began. Queued
 * changes reach the host only when SyncAll (or SyncObjects) runs. HostTests.Dispose restarts the
 * host when a test has stopped it, so the next test finds it running.
 */
using System.Diagnostics;
using DynamoSimInterfaces;
using DynamoSimInterfaces.Model;
using DynamoSimInterfaces.Model.AnalyticalObjects;
using DynamoSimInterfaces.Model.Loads;
using DynamoSimInterfaces.Model.Results;
using DynamoSimRSASync;
using DynamoSimulation.Util.Logger;
using Example;
using RobotOM;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The analysis host's stand-in process, started from stubs/ and ended by its id.
    /// </summary>
    public sealed class HostProcess : IDisposable
    {
        /// <summary>
        /// Set by Start and replaced on each restart; Stop kills whichever process Start launched
        /// last.
        /// </summary>
        private Process process;

        /// <summary>
        /// Starts at once, so the host is already running when the instance is handed to the test
        /// classes.
        /// </summary>
        public HostProcess()
        {
            Start();
        }

        public void Start()
        {
            // Climbs parent directories from the output folder until one holds
            // stubs/AnalysisHost/robot; if no ancestor has it, dir becomes null and Path.Combine
            // throws.
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "AnalysisHost", "robot")))
                dir = Path.GetDirectoryName(dir);
            process = Process.Start(Path.Combine(dir, "stubs", "AnalysisHost", "robot"));
            // Polls every 10 ms with no timeout, so Start returns only once IsRSARunning reports
            // the host as up.
            while (!SyncRSACore.IsRSARunning())
                Thread.Sleep(10);
        }

        public void Stop()
        {
            // WaitForExit after Kill makes the process fully gone before Stop returns, so a
            // following IsRSARunning check sees it stopped.
            process.Kill();
            process.WaitForExit();
        }

        public void Dispose()
        {
            Stop();
        }
    }

    /// <summary>
    /// Each test opens a new space-frame project in the host and connects a new engine to it.
    /// </summary>
    [Collection("Process state")]
    public abstract class HostTests : IDisposable
    {
        protected readonly HostProcess Host;
        /// <summary>
        /// Created at field initialization, before the constructor body runs, so every test
        /// instance gets its own application object.
        /// </summary>
        protected readonly RobotApplication App = new RobotApplication();
        private protected readonly SyncRSACore Core;
        protected readonly ISyncEngine Engine;
        /// <summary>
        /// Snapshot of the shared Logger's count when the test starts; NewLogs skips these entries,
        /// so earlier tests' logs never leak into assertions.
        /// </summary>
        private readonly int logged = Logger.Instance.Logs.Count;

        /// <summary>
        /// Node(id, x, y, z): nodes 1–4 make a 4 by 3 rectangle in the XZ plane and node 5 sits at
        /// x = 8. Bars 1 and 2 are the vertical sides, bar 3 the top, and bar 4 runs from node 2 to
        /// node 5; panel 1 spans nodes 1–4.
        /// </summary>
        private protected static readonly Node[] N = [new Node(1, 0, 0, 0), new Node(2, 4, 0, 0), new Node(3, 4, 0, 3), new Node(4, 0, 0, 3), new Node(5, 8, 0, 0)];
        private protected static readonly Bar[] B = [new Bar(1, N[0], N[3]), new Bar(2, N[1], N[2]), new Bar(3, N[3], N[2]), new Bar(4, N[1], N[4])];
        private protected static readonly Panel P = new Panel(1, [N[0], N[1], N[2], N[3]]);

        protected HostTests(HostProcess host)
        {
            // The project is replaced before the engine is built, because the engine refuses a
            // host whose project is not a space frame (see
            // TheEngineRefusesAMissingHostAndAnotherProjectType).
            Host = host;
            App.Project.New(IRobotProjectType.I_PT_SPACE_FRAME);
            Core = new SyncRSACore();
            // Engine and Core are the same object; Core gives tests access to members such as
            // Dispose and RSAApplication.
            Engine = Core;
            // Setting CanSync on the engine passes the flag on to all four utility objects, as the
            // first EngineTests case shows.
            Engine.CanSync = true;
        }

        protected RobotStructure Structure => App.Project.Structure;

        protected List<Log> NewLogs => Logger.Instance.Logs.Skip(logged).ToList();

        protected void SyncFrame()
        {
            // Queues nodes first, then bars, then the panel; after SyncAll the host holds 5 nodes,
            // 4 bars and 1 object.
            foreach (IAnalyticalObject item in N.Cast<IAnalyticalObject>().Concat(B).Append(P))
                Engine.ObjectUtils.AddAnalyticalObjectToSync(item);
            Engine.SyncAll();
        }

        public void Dispose()
        {
            // Only restarts the host; the project is left open, because the next test's
            // constructor replaces it with Project.New.
            if (!SyncRSACore.IsRSARunning())
                Host.Start();
        }
    }

    public class EngineTests(HostProcess host) : HostTests(host)
    {
        /// <summary>
        /// Closing the project first shows that constructing an engine opens an active space-frame
        /// project itself, and leaves the application visible but not interactive.
        /// </summary>
        [Fact]
        public void ConnectingStartsASpaceFrameShowsTheHostAndHoldsItWhileSyncing()
        {
            App.Project.Close();
            ISyncEngine engine = new SyncRSACore();
            Assert.Equal(1, App.Project.IsActive);
            Assert.Equal(IRobotProjectType.I_PT_SPACE_FRAME, App.Project.Type);
            Assert.Equal(1, App.Visible);
            Assert.Equal(0, App.Interactive);
            Assert.True(engine.SyncMachineRunning());

            // With the host alive, the flag reaches every utility object.
            engine.CanSync = true;
            Assert.True(engine.ObjectUtils.CanSync && engine.AnalyticalAttributesUtils.CanSync && engine.LoadsUtils.CanSync && engine.ResultUtils.CanSync);

            // Once the host has stopped, the same call leaves every utility at false, and both ID
            // queries return null instead of throwing.
            Host.Stop();
            engine.CanSync = true;
            Assert.False(engine.ObjectUtils.CanSync || engine.AnalyticalAttributesUtils.CanSync || engine.LoadsUtils.CanSync || engine.ResultUtils.CanSync);
            Assert.Null(engine.ObjectUtils.GetNextFreeID());
            Assert.Null(engine.LoadsUtils.GetNextFreeID());
        }

        [Fact]
        public void SyncAllRunsEveryStepAndTheViewIsRefreshedOnceAfterIt()
        {
            // The view manager's refresh counter is read first, so the check at the end counts
            // only refreshes caused by this test.
            var refreshes = App.Project.ViewMngr.Refreshes;
            SyncFrame();
            Assert.Equal([5, 4, 1], new[] { Structure.Nodes.GetAll().Count, Structure.Bars.GetAll().Count, Structure.Objects.GetAll().Count });
            // The first refresh after a sync reports true and a second one reports false, so
            // exactly one refresh is counted.
            Assert.True(Engine.RefereshView());
            Assert.False(Engine.RefereshView());
            Assert.Equal(refreshes + 1, App.Project.ViewMngr.Refreshes);

            // After Close and ReleaseAll both succeed, a refresh has nothing to act on and returns
            // false.
            Assert.True(Engine.Close());
            Assert.True(Engine.ReleaseAll());
            Assert.False(Engine.RefereshView());
        }

        [Fact]
        public void DisposeEmptiesTheQueuesAndReleasesTheHost()
        {
            // Node 1 is queued but never synced: Dispose clears the queue and drops the
            // application, so the later SyncAll runs without error and the host has no node 1.
            Engine.ObjectUtils.AddAnalyticalObjectToSync(N[0]);
            Core.Dispose();
            Assert.Null(Core.RSAApplication);
            Engine.SyncAll();
            Assert.Equal(0, Structure.Nodes.Exist(1));
        }

        [Fact]
        public void SyncAllJoinsTheMessagesOfTheStepsThatFail()
        {
            // With two steps missing, SyncAll throws one Exception whose message holds one
            // non-empty line for each failing step, two in this case.
            Engine.ObjectUtils = null;
            Engine.LoadsUtils = null;
            var error = Assert.Throws<Exception>(() => Engine.SyncAll());
            Assert.Equal(2, error.Message.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Length);
        }

        [Fact]
        public void TheEngineRefusesAMissingHostAndAnotherProjectType()
        {
            // A shell project gives the InvalidProjectType message, and a stopped host gives
            // Error0000; Dispose then restarts the host for the next test.
            App.Project.New(IRobotProjectType.I_PT_SHELL);
            Assert.Equal(DynamoSimRSASync.Properties.Resources.InvalidProjectType, Assert.Throws<Exception>(() => new SyncRSACore()).Message);
            Host.Stop();
            Assert.Equal(DynamoSimRSASync.Properties.Resources.Error0000, Assert.Throws<Exception>(() => new SyncRSACore()).Message);
        }
    }
}

namespace Tests
{
    public class ObjectTests(HostProcess host) : HostTests(host)
    {
        /// <summary>
        /// The next free IDs 6, 5 and 2 are each one past the highest node (5), bar (4) and panel
        /// (1) that the frame created.
        /// </summary>
        [Fact]
        public void AddedNodesBarsAndPanelsReadBackFromTheHost()
        {
            SyncFrame();
            var model = Engine.ObjectUtils.GetCurrentModel();

            var node = model.OfType<IAnalyticalNode>().Single(n => n.Id == 3);
            Assert.Equal((4.0, 0.0, 3.0), (node.X, node.Y, node.Z));
            var bar = model.OfType<IAnalyticalBar>().Single(b => b.Id == 3);
            Assert.Equal((4, 3), (bar.IStartNode.Id, bar.IEndNode.Id));
            var panel = model.OfType<IAnalyticalPanel>().Single();
            Assert.Equal(P.IContourNodes.Select(n => (n.X, n.Z)), panel.IContourNodes.Select(n => (n.X, n.Z)));
            Assert.Equal(1, ((RobotObjObject)Structure.Objects.Get(1)).Main.Attribs.Meshed);
            Assert.Equal([6, 5, 2], Engine.ObjectUtils.GetNextFreeID().Values);
        }

        [Fact]
        public void ModifiedNodesBarsAndPanelsChangeInTheHost()
        {
            SyncFrame();
            // Node 3 is raised to z = 3.5, bar 3 is rewired to nodes 3 and 2, and the panel is cut
            // to three nodes, so its contour reads z values 0, 0, 3.5.
            var moved = new Node(3, 4, 0, 3.5);
            Engine.ObjectUtils.ModifyAnalyticalObjectToSync(moved);
            Engine.ObjectUtils.ModifyAnalyticalObjectToSync(new Bar(3, moved, N[1]));
            Engine.ObjectUtils.ModifyAnalyticalObjectToSync(new Panel(1, [N[0], N[1], moved]));
            Engine.SyncAll();

            Assert.Equal(3.5, ((RobotNode)Structure.Nodes.Get(3)).Z);
            var bar = (RobotBar)Structure.Bars.Get(3);
            Assert.Equal((3, 2), (bar.StartNode, bar.EndNode));
            var panel = Engine.ObjectUtils.GetCurrentModel().OfType<IAnalyticalPanel>().Single();
            Assert.Equal([0, 0, 3.5], panel.IContourNodes.Select(n => n.Z));
        }

        [Fact]
        public void RemovedPanelsBarsAndNodesLeaveTheHost()
        {
            SyncFrame();
            // Items are queued panel first, then bar 4, then node 5, the node that only bar 4
            // used; afterwards 4 nodes remain.
            Engine.ObjectUtils.RemoveAnalyticalObjectToSync(P);
            Engine.ObjectUtils.RemoveAnalyticalObjectToSync(B[3]);
            Engine.ObjectUtils.RemoveAnalyticalObjectToSync(N[4]);
            Engine.SyncAll();

            Assert.Equal(0, Structure.Objects.Exist(1));
            Assert.Equal(0, Structure.Bars.Exist(4));
            Assert.Equal(0, Structure.Nodes.Exist(5));
            Assert.Equal(4, Structure.Nodes.GetAll().Count);
        }

        [Fact]
        public void MissingNumbersAreLoggedWhileTheOtherChangesGoThrough()
        {
            SyncFrame();
            // Cast to the concrete ObjectUtils so SyncObjects can be called on its own and its
            // bool result read.
            var objects = (DynamoSimRSASync.Utils.ObjectUtils)Engine.ObjectUtils;
            // Panel 5, bar 8 and node 9 do not exist: SyncObjects returns false, yet the valid
            // removal of bar 4 and the move of node 1 still apply.
            objects.RemoveAnalyticalObjectToSync(new Panel(5, [N[0], N[1], N[2]]));
            objects.RemoveAnalyticalObjectToSync(new Bar(8, N[0], N[1]));
            objects.RemoveAnalyticalObjectToSync(B[3]);
            objects.ModifyAnalyticalObjectToSync(new Node(9, 1, 1, 1));
            objects.ModifyAnalyticalObjectToSync(new Node(1, 0, 0, -1));
            Assert.False(objects.SyncObjects());

            Assert.Equal(0, Structure.Bars.Exist(4));
            Assert.Equal(-1, ((RobotNode)Structure.Nodes.Get(1)).Z);
            // One log per missing ID in queue order; the failed removals are logged under Sync and
            // the failed modification under Modified.
            Assert.Collection(NewLogs,
                log => Assert.Equal((Log.LogCategory.Sync, Log.LogElementType.Object, 5), (log.Category, log.ElementType, log.ElementIds.Single())),
                log => Assert.Equal((Log.LogCategory.Sync, Log.LogElementType.Bar, 8), (log.Category, log.ElementType, log.ElementIds.Single())),
                log => Assert.Equal((Log.LogCategory.Modified, Log.LogElementType.Node, 9), (log.Category, log.ElementType, log.ElementIds.Single())));

            // With syncing switched off, queueing is refused and returns false.
            Engine.CanSync = false;
            Assert.False(objects.AddAnalyticalObjectToSync(N[0]));
        }
    }

    public class LabelTests(HostProcess host) : HostTests(host)
    {
        private void MakeLabel(IRobotLabelType type, string name)
        {
            // Creates a label of the given type and stores it under its name, so the host's label
            // list has it before the engine uses it.
            Structure.Labels.StoreWithName(Structure.Labels.Create(type, name), name);
        }

        [Fact]
        public void QueuedLabelsAreAppliedOnSyncAndReadBack()
        {
            SyncFrame();
            MakeLabel(IRobotLabelType.I_LT_SUPPORT, "Fixed");
            MakeLabel(IRobotLabelType.I_LT_OBJECT_ATTRIBUTES, "Slab");
            var labels = Engine.AnalyticalAttributesUtils;
            labels.SetLabels([.. N], 0, "Fixed");
            labels.SetLabel(P, 12, "Slab");
            // "Unknown" was never stored, so bar 1's label is refused and produces the single log
            // entry.
            labels.SetLabel(B[0], 3, "Unknown");
            Engine.SyncAll();
            Assert.Equal([1, 2, 3, 4, 5], Engine.ObjectUtils.GetCurrentLabels()[0]["Fixed"]);
            Assert.Equal([1], Engine.ObjectUtils.GetCurrentLabels()[12]["Slab"]);
            var refused = NewLogs.Single();
            Assert.Equal((Log.LogElementType.Bar, 1), (refused.ElementType, refused.ElementIds.Single()));

            // Removing labels adds no log; node 1 drops out of "Fixed" and key 12 ends up with no
            // names at all.
            labels.RemoveLabel(N[0], 0);
            labels.RemoveLabel(P, 12);
            Engine.SyncAll();
            Assert.Single(NewLogs);
            Assert.Equal([2, 3, 4, 5], Engine.ObjectUtils.GetCurrentLabels()[0]["Fixed"]);
            Assert.Empty(Engine.ObjectUtils.GetCurrentLabels()[12]);
        }

        /// <summary>
        /// Three nodes, at most five, are labelled one by one, so missing nodes 7 and 8 give two
        /// separate logs. Six nodes are sent as one selection, yet missing node 7 still gets its
        /// own log, making three in total.
        /// </summary>
        [Fact]
        public void MoreThanFiveElementsGoThroughOneSelectionAndFewerOneByOne()
        {
            SyncFrame();
            MakeLabel(IRobotLabelType.I_LT_SUPPORT, "Fixed");
            var labels = Engine.AnalyticalAttributesUtils;
            labels.SetLabels([N[0], new Node(7, 0, 0, 0), new Node(8, 0, 0, 0)], 0, "Fixed");
            Engine.SyncAll();
            Assert.Equal([7, 8], NewLogs.SelectMany(log => log.ElementIds));
            Assert.Equal(2, NewLogs.Count);

            labels.SetLabels([.. N, new Node(7, 0, 0, 0)], 0, "Fixed");
            Engine.SyncAll();
            Assert.Equal([7], NewLogs.Last().ElementIds);
            Assert.Equal(3, NewLogs.Count);
            Assert.Equal(5, Engine.ObjectUtils.GetCurrentLabels()[0]["Fixed"].Count);

            // The same six-node removal logs node 7 again and empties key 0.
            foreach (var node in N.Append(new Node(7, 0, 0, 0)))
                labels.RemoveLabel(node, 0);
            Engine.SyncAll();
            Assert.Equal([7], NewLogs.Last().ElementIds);
            Assert.Empty(Engine.ObjectUtils.GetCurrentLabels()[0]);
        }

        [Fact]
        public void GammaSetsTheBarRotationAndAMissingBarIsLogged()
        {
            SyncFrame();
            // Bar 3 turns to gamma 45, while bar 9 does not exist and gives the only log entry.
            Engine.AnalyticalAttributesUtils.SetGamma(B[2], 45);
            Engine.AnalyticalAttributesUtils.SetGamma(new Bar(9, N[0], N[1]), 30);
            Engine.SyncAll();
            Assert.Equal(45, ((RobotBar)Structure.Bars.Get(3)).Gamma);
            Assert.Equal([9], NewLogs.Single().ElementIds);
        }

        [Fact]
        public void NamesAreAvailableFromTheHostsListAndNoneOnlyWhereItRemoves()
        {
            // The name "Fixed" counts as usable for key 0 but not key 3, and "None" is accepted
            // for key 12 but not key 3; with syncing off every check returns false.
            MakeLabel(IRobotLabelType.I_LT_SUPPORT, "Fixed");
            var labels = Engine.AnalyticalAttributesUtils;
            Assert.Equal(["Fixed"], labels.GetAllRSALabel(0));
            Assert.True(labels.IsAttributesNameAvailableForThisType("Fixed", 0));
            Assert.False(labels.IsAttributesNameAvailableForThisType("Fixed", 3));
            Assert.True(labels.IsAttributesNameAvailableForThisType("None", 12));
            Assert.False(labels.IsAttributesNameAvailableForThisType("None", 3));
            Engine.CanSync = false;
            Assert.False(labels.IsAttributesNameAvailableForThisType("Fixed", 0));
        }

        [Fact]
        public void SectionsKnownToTheHostsTableBecomeBarSectionLabels()
        {
            var labels = Engine.AnalyticalAttributesUtils;
            // Only names the host's section table knows become labels: "NOPE 1" is dropped, "IPE
            // 300" is then listed under key 3, and key 0 takes no sections.
            Assert.Equal(["IPE 300"], labels.LoadAttributes(["IPE 300", "NOPE 1"], 3));
            Assert.Equal(["IPE 300"], labels.GetAllRSALabel(3));
            Assert.Empty(labels.LoadAttributes(["IPE 300"], 0));
        }
    }
}

namespace Tests
{
    public class LoadTests(HostProcess host) : HostTests(host)
    {
        /// <summary>
        /// LoadCase(id, name, nature); Dead is case 1 and Wind is case 2.
        /// </summary>
        private static readonly LoadCase Dead = new LoadCase(1, "Dead load", "Dead");
        private static readonly LoadCase Wind = new LoadCase(2, "Wind X", "Wind");

        /// <summary>
        /// Reads the host directly, casting the case to a simple case so its records can be
        /// reached.
        /// </summary>
        private RobotSimpleCase Case(int number) => (RobotSimpleCase)Structure.Cases.Get(number);

        private RobotLoadRecord Record(int loadCase, int number) => (RobotLoadRecord)Case(loadCase).Records.Get(number);

        private void SyncLoads(params IAnalyticalObject[] items)
        {
            foreach (var item in items)
                Engine.LoadsUtils.AddLoadToSync(item);
            Engine.SyncAll();
        }

        [Fact]
        public void CasesAreMadeRenamedAndRemoved()
        {
            // The nature "Seismic" ends up as I_CN_PERM in the host, while "Wind" maps to
            // I_CN_WIND.
            SyncLoads(Dead, Wind, new LoadCase(3, "Other", "Seismic"));
            Assert.Equal(IRobotCaseNature.I_CN_PERM, Case(3).Nature);
            Assert.Equal(("Wind X", IRobotCaseNature.I_CN_WIND), (Case(2).Name, Case(2).Nature));

            // Adding an existing case number logs a warning for case 2 and leaves its name
            // unchanged.
            SyncLoads(new LoadCase(2, "Taken", "Live"));
            Assert.Equal((Log.LogType.Warning, 2), (NewLogs.Single().Type, NewLogs.Single().ElementIds.Single()));
            Assert.Equal("Wind X", Case(2).Name);

            // A modification renames the case and changes its nature; removing case 15, which does
            // not exist, is logged, while case 1 is still removed.
            Engine.LoadsUtils.ModifyLoadToSync(new LoadCase(2, "Snow Y", "Snow"));
            Engine.LoadsUtils.RemoveLoadToSync(Dead);
            Engine.LoadsUtils.RemoveLoadToSync(new LoadCase(15, "Missing", "Live"));
            Engine.SyncAll();
            Assert.Equal([15], NewLogs.Last().ElementIds);
            Assert.Equal(("Snow Y", IRobotCaseNature.I_CN_SNOW), (Case(2).Name, Case(2).Nature));
            Assert.Equal(0, Structure.Cases.Exist(1));
        }

        [Fact]
        public void LoadsBecomeRecordsInIdOrderAndAreRewrittenAndRemoved()
        {
            SyncFrame();
            // Loads are queued as IDs 3, 1, 2, yet records 1–3 come back as nodal, bar and
            // surface, so records follow load ID and not queue order.
            SyncLoads(Wind,
                new SurfaceLoad(3, Wind, [P], 0, 2, 0, LoadCoordinateSystemType.Local),
                new NodalLoad(1, Wind, [N[2], N[3]], 1, 2, 3, 4, 5, 6),
                new MemberLoad(2, Wind, [B[2]], 0, 0, -2, LoadCoordinateSystemType.GlobalProjected));

            Assert.Equal([IRobotLoadRecordType.I_LRT_NODE_FORCE, IRobotLoadRecordType.I_LRT_BAR_UNIFORM, IRobotLoadRecordType.I_LRT_UNIFORM],
                Enumerable.Range(1, 3).Select(i => Record(2, i).Type));
            // Record 1 stores the six nodal components 1–6 at value indexes 0–5 and applies to
            // nodes 3 and 4.
            Assert.Equal([1, 2, 3, 4, 5, 6], Enumerable.Range(0, 6).Select(i => Record(2, 1).GetValue((short)i)));
            Assert.True(Record(2, 1).Objects.Contains(4));
            // Value index 2 holds the member load's Z component of -2; indexes 11 and 12 read 0
            // and 1 for GlobalProjected, while the Local surface load reads 1 and 0.
            Assert.Equal((-2.0, 0.0, 1.0), (Record(2, 2).GetValue(2), Record(2, 2).GetValue(11), Record(2, 2).GetValue(12)));
            Assert.Equal((1.0, 0.0), (Record(2, 3).GetValue(11), Record(2, 3).GetValue(12)));
            Assert.Empty(NewLogs);

            // The modification replaces the record's nodes and values, and 3.0004 reads back as
            // 3.0; the removals only need a load's ID and case, so empty element lists are enough.
            Engine.LoadsUtils.ModifyLoadToSync(new NodalLoad(1, Wind, [N[0]], 1, 2, 3.0004, 4, 5, 9));
            Engine.LoadsUtils.RemoveLoadToSync(new MemberLoad(2, Wind, [], 0, 0, 0, LoadCoordinateSystemType.Global));
            Engine.LoadsUtils.RemoveLoadToSync(new SurfaceLoad(3, Wind, [], 0, 0, 0, LoadCoordinateSystemType.Global));
            Engine.SyncAll();
            Assert.Equal(1, Case(2).Records.Count);
            Assert.Equal((3.0, 9.0), (Record(2, 1).GetValue(2), Record(2, 1).GetValue(5)));
            Assert.Equal((1, true), (Record(2, 1).Objects.Count, Record(2, 1).Objects.Contains(1)));
        }

        [Fact]
        public void SelfWeightMakesADeadRecordInAnEmptyCaseElseOverwritesTheFirstOne()
        {
            // A self weight of 1.5 in the empty case 1 becomes a dead record with value index 3 =
            // 1.5 and index 2 = -1.
            SyncLoads(Dead, Wind, new SelfWeightLoad(1, Dead, 1.5), new NodalLoad(1, Wind, [], 0, 0, 0, 0, 0, 0));
            Assert.Equal((IRobotLoadRecordType.I_LRT_DEAD, 1.5, -1.0), (Record(1, 1).Type, Record(1, 1).GetValue(3), Record(1, 1).GetValue(2)));

            // Case 2 now holds the nodal record 1 and a dead record 2; self weight 1.1 is written
            // into record 2 without adding a record, and case 1's single record is overwritten
            // with 2.0.
            Case(2).Records.New(IRobotLoadRecordType.I_LRT_DEAD);
            Engine.LoadsUtils.AddSelfWeightToSync(2, 1.1);
            Engine.LoadsUtils.AddSelfWeightToSync(1, 2.0);
            Engine.SyncAll();
            Assert.Equal(2, Case(2).Records.Count);
            Assert.Equal(1.1, Record(2, 2).GetValue(3));
            Assert.Equal((1, 2.0), (Case(1).Records.Count, Record(1, 1).GetValue(3)));

            // The second SyncAll finds an empty queue, so the factor stays at 1.6.
            Engine.LoadsUtils.ModifyLoadToSync(new SelfWeightLoad(1, Dead, 1.6));
            Engine.SyncAll();
            Engine.SyncAll();
            Assert.Equal(1.6, Record(1, 1).GetValue(3));

            // In case 2, record 1 is the nodal load, so the self-weight change is refused: its
            // values stay 0 and one SelfWeightLoad log appears.
            Engine.LoadsUtils.ModifyLoadToSync(new SelfWeightLoad(1, Wind, 1.7));
            Engine.SyncAll();
            Assert.Equal((0.0, 0.0), (Record(2, 1).GetValue(2), Record(2, 1).GetValue(3)));
            Assert.Equal(Log.LogElementType.SelfWeightLoad, NewLogs.Single().ElementType);
        }

        [Fact]
        public void CurrentLoadsListTheHostsSimpleCasesWithTheirRecords()
        {
            // Case 2 has two nodal records, so its NextLoadId is 3, and the next free case ID is
            // 3, one past the highest case.
            SyncLoads(Dead, Wind, new SelfWeightLoad(1, Dead, 1), new NodalLoad(1, Wind, [], 0, 0, 0, 0, 0, 0), new NodalLoad(2, Wind, [], 0, 0, 0, 0, 0, 0));
            var cases = Engine.LoadsUtils.GetCurrentLoads();
            Assert.Equal([1, 2], cases.Select(c => c.Id));
            Assert.Equal(("Wind X", 3), (cases[1].CaseName, cases[1].NextLoadId));
            Assert.Equal([1, 2], cases[1].LoadsList.Select(l => l.Id));
            Assert.Equal(3, Engine.LoadsUtils.GetNextFreeID()[typeof(ILoadCase)]);
        }

        [Fact]
        public void LoadsOfMissingCasesOrRecordsAreLoggedAndTheRestGoesThrough()
        {
            // The nodal load aimed at case 1, which was never created, is logged first; the
            // missing case 5 and member load 4 are logged next in queue order, while the valid
            // change of nodal load 1 to 8 applies.
            SyncLoads(Wind, new NodalLoad(1, Dead, [], 0, 0, 0, 0, 0, 0), new NodalLoad(1, Wind, [], 0, 0, 7, 0, 0, 0));
            Engine.LoadsUtils.ModifyLoadToSync(new LoadCase(5, "Missing", "Live"));
            Engine.LoadsUtils.ModifyLoadToSync(new MemberLoad(4, Wind, [], 0, 0, 0, LoadCoordinateSystemType.Global));
            Engine.LoadsUtils.ModifyLoadToSync(new NodalLoad(1, Wind, [], 0, 0, 8, 0, 0, 0));
            Engine.SyncAll();

            Assert.Equal(8, Record(2, 1).GetValue(2));
            Assert.Equal([(Log.LogElementType.NodalLoad, 1), (Log.LogElementType.LoadCase, 5), (Log.LogElementType.UniformMemberLoad, 4)],
                NewLogs.Select(log => (log.ElementType, log.ElementIds.Single())));
        }
    }

    public class ResultTests(HostProcess host) : HostTests(host)
    {
        /// <summary>
        /// Writes results straight into the host. For case c and bar b, MY is b*c at 0, -10*b*c at
        /// 0.6 and 0 at 1. Node 1 FZ is 10c, node 2 FZ is -5c and MY 7. Panel 1 XX stress is 4c at
        /// argument 3 and -c at argument 4.
        /// </summary>
        private void StoreResults()
        {
            SyncFrame();
            SyncLoads();
            var results = Structure.Results;
            foreach (var loadCase in new[] { 1, 2 })
            {
                foreach (var bar in new[] { 1, 2 })
                {
                    results.StoreBarValue(bar, loadCase, IRobotExtremeValueType.I_EVT_BAR_MY, 0, bar * loadCase);
                    results.StoreBarValue(bar, loadCase, IRobotExtremeValueType.I_EVT_BAR_MY, 0.6, -10 * bar * loadCase);
                    results.StoreBarValue(bar, loadCase, IRobotExtremeValueType.I_EVT_BAR_MY, 1, 0);
                }
                results.StoreNodeValue(1, loadCase, IRobotExtremeValueType.I_EVT_NODE_FZ, 10 * loadCase);
                results.StoreNodeValue(2, loadCase, IRobotExtremeValueType.I_EVT_NODE_FZ, -5 * loadCase);
                results.StoreNodeValue(2, loadCase, IRobotExtremeValueType.I_EVT_NODE_MY, 7);
                results.StorePanelValue(1, loadCase, IRobotFeResultType.I_FERT_STRESS_XX, 3, 4 * loadCase);
                results.StorePanelValue(1, loadCase, IRobotFeResultType.I_FERT_STRESS_XX, 4, -loadCase);
            }
        }

        private void SyncLoads()
        {
            Engine.LoadsUtils.AddLoadToSync(new LoadCase(1, "Dead", "Dead"));
            Engine.LoadsUtils.AddLoadToSync(new LoadCase(2, "Live", "Live"));
            Engine.SyncAll();
        }

        [Fact]
        public void ARequestIsCheckedForEveryProblemAtOnce()
        {
            SyncFrame();
            SyncLoads();
            // Every problem is reported in one pass: missing node 9, bar 8 and case 6 each get a
            // log with their ID, plus two logs without IDs, and the message has five lines
            // including Error0013.
            var error = Assert.Throws<Exception>(() => Engine.ResultUtils.CheckResultsMultipleElementss("XY", [N[0], new Node(9, 0, 0, 0), new Bar(8, N[0], N[1])], ResultCalculationType.Forces, [1, 6]));
            Assert.Equal([[9], [8], [6], [], []], NewLogs.Select(log => log.ElementIds));
            Assert.Equal(5, error.Message.Split(Environment.NewLine).Length);
            Assert.Contains(DynamoSimRSASync.Properties.Resources.Error0013, error.Message);

            // A null result name is rejected, with Error0005 as the first line of the last log.
            Assert.Throws<Exception>(() => Engine.ResultUtils.CheckResultsMultipleElementss(null, [], ResultCalculationType.Forces, []));
            Assert.Equal(DynamoSimRSASync.Properties.Resources.Error0005, NewLogs.Last().Text.Split(Environment.NewLine)[0]);

            // Once results are stored, stress, moment and rotation requests on the panel pass,
            // while shear stress and soil reaction throw.
            StoreResults();
            Engine.ResultUtils.CheckResultsMultipleElementss("PanelStress XY", [P], ResultCalculationType.PanelStress, [1]);
            Engine.ResultUtils.CheckResultsMultipleElementss("PanelMoments XY", [P], ResultCalculationType.PanelMoments, [1]);
            Engine.ResultUtils.CheckResultsMultipleElementss("PanelRotation Z", [P], ResultCalculationType.PanelRotation, [1]);
            Assert.Throws<Exception>(() => Engine.ResultUtils.CheckResultsMultipleElementss("PanelShearStress XY", [P], ResultCalculationType.PanelShearStress, [1]));
            Assert.Throws<Exception>(() => Engine.ResultUtils.CheckResultsMultipleElementss("PanelSoilReaction X", [P], ResultCalculationType.PanelSoilReaction, [1]));
        }

        [Fact]
        public void ExtremesOfNodesBarsAndPanels()
        {
            StoreResults();
            var results = Engine.ResultUtils;
            // The tuple reads (value, position, element, case): the MY minimum -40 = -10*2*2 sits
            // at 0.6 on bar 2 in case 2, and the maximum 4 = 2*2 sits at 0.
            Assert.Equal(Tuple.Create(-40.0, 0.6, 2, 2), results.GetElementMaxMinValueWithPosition(ResultValueType.Min, "MY", [B[0], B[1]], [1, 2]));
            Assert.Equal(Tuple.Create(4.0, 0.0, 2, 2), results.GetElementMaxMinValueWithPosition(ResultValueType.Max, "MY", [B[0], B[1]], [1, 2]));
            // Node 1 in case 2 gives the FZ maximum 20, and node 2 in case 2 the minimum -10.
            Assert.Equal(20, results.GetElementMaxMinValueWithPosition(ResultValueType.Max, "FZ", [N[0], N[1]], [1, 2]).Item1);
            Assert.Equal((-10.0, 2), (results.GetElementMaxMinValueWithPosition(ResultValueType.Min, "FZ", [N[0], N[1]], [1, 2]).Item1,
                results.GetElementMaxMinValueWithPosition(ResultValueType.Min, "FZ", [N[0], N[1]], [1, 2]).Item4));
            // Panel maximum 8 = 4*2 in case 2, with 3 reported as its position.
            Assert.Equal(Tuple.Create(8.0, 3.0, 1, 2), results.GetElementMaxMinValueWithPosition(ResultValueType.Max, "PanelStress XX", [P], [1, 2]));
        }

        [Fact]
        public void ExtremesAlongBarsAreTakenFromElevenSamples()
        {
            StoreResults();
            // Bar 3 has no stored values and is left out; results are ordered by case, then by
            // bar.
            var found = Engine.ResultUtils.GetElementsMaxMinValuesWithPosition(ResultValueType.Min, "MY", [B[0], B[1], B[2]], [1, 2]);
            Assert.Equal([(1, 1), (2, 1), (1, 2), (2, 2)], found.Select(r => (r.ObjectId, r.CaseId)));
            var bar2 = found[3];
            // Samples fall at multiples of 1/11, so the minimum at 0.6 is missed. At 6/11 MY reads
            // -36.0, and at 7/11 it reads -40 + 40*(0.0364/0.4) ≈ -36.36, which is lower and is
            // reported.
            Assert.Equal(7.0 / 11, bar2.Position, 9);
            Assert.Equal(-40 + 40 * (7.0 / 11 - 0.6) / 0.4, bar2.Value, 9);
        }

        [Fact]
        public void BarValuesAtAPointAreInterpolated()
        {
            StoreResults();
            var results = Engine.ResultUtils;
            Structure.Results.StoreBarValue(1, 1, IRobotExtremeValueType.I_EVT_BAR_SMAX, 0, 100);
            Structure.Results.StoreBarValue(1, 1, IRobotExtremeValueType.I_EVT_BAR_UZ, 1, -0.02);
            // Bar 1 in case 1 has MY 1 at 0 and -10 at 0.6, so at 0.3 it reads 1 - 11*0.5 = -4.5.
            // A component stored at only one position (Smax at 0, UZ at 1) returns that value, and
            // a panel type on a bar gives null.
            Assert.Equal(-4.5, results.GetBarResultsValueAt(ResultCalculationType.Forces, 1, 1, 0.3)["MY"], 9);
            Assert.Equal(100, results.GetBarResultsValueAt(ResultCalculationType.Stress, 1, 1, 0.3)["Smax"]);
            Assert.Equal(-0.02, results.GetBarResultsValueAt(ResultCalculationType.Displacement, 1, 1, 0.3)["UZ"]);
            Assert.Null(results.GetBarResultsValueAt(ResultCalculationType.PanelStress, 1, 1, 0.3));
        }

        [Fact]
        public void ReactionsOfOneNodeOrManyNodesAndCases()
        {
            StoreResults();
            var results = Engine.ResultUtils;
            // Node 2 in case 2 reads FZ -10 and MY 7; FX, never stored, reads 0.
            Assert.Equal((-10.0, 7.0, 0.0), (results.GetNodeReactionsResultsValue(ResultCalculationType.Forces, 2, 2)["FZ"],
                results.GetNodeReactionsResultsValue(ResultCalculationType.Forces, 2, 2)["MY"], results.GetNodeReactionsResultsValue(ResultCalculationType.Forces, 2, 2)["FX"]));

            // Results are indexed [node][case]; with a null filter only stored components appear,
            // and the filter "MY" keeps just that key.
            var all = results.GetNodeReactionsResultsValues(ResultCalculationType.Forces, [N[0], N[1]], [1, 2], null);
            Assert.Equal(["FZ", "MY"], all[2][1].Keys);
            Assert.Equal(20, all[1][2]["FZ"]);
            var one = results.GetNodeReactionsResultsValues(ResultCalculationType.Forces, [N[1]], [1], "MY");
            Assert.Equal(["MY"], one[2][1].Keys);
        }
    }
}
