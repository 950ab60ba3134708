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
        private Process process;

        public HostProcess()
        {
            Start();
        }

        public void Start()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "AnalysisHost", "robot")))
                dir = Path.GetDirectoryName(dir);
            process = Process.Start(Path.Combine(dir, "stubs", "AnalysisHost", "robot"));
            while (!SyncRSACore.IsRSARunning())
                Thread.Sleep(10);
        }

        public void Stop()
        {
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
        protected readonly RobotApplication App = new RobotApplication();
        private protected readonly SyncRSACore Core;
        protected readonly ISyncEngine Engine;
        private readonly int logged = Logger.Instance.Logs.Count;

        private protected static readonly Node[] N = [new Node(1, 0, 0, 0), new Node(2, 4, 0, 0), new Node(3, 4, 0, 3), new Node(4, 0, 0, 3), new Node(5, 8, 0, 0)];
        private protected static readonly Bar[] B = [new Bar(1, N[0], N[3]), new Bar(2, N[1], N[2]), new Bar(3, N[3], N[2]), new Bar(4, N[1], N[4])];
        private protected static readonly Panel P = new Panel(1, [N[0], N[1], N[2], N[3]]);

        protected HostTests(HostProcess host)
        {
            Host = host;
            App.Project.New(IRobotProjectType.I_PT_SPACE_FRAME);
            Core = new SyncRSACore();
            Engine = Core;
            Engine.CanSync = true;
        }

        protected RobotStructure Structure => App.Project.Structure;

        protected List<Log> NewLogs => Logger.Instance.Logs.Skip(logged).ToList();

        protected void SyncFrame()
        {
            foreach (IAnalyticalObject item in N.Cast<IAnalyticalObject>().Concat(B).Append(P))
                Engine.ObjectUtils.AddAnalyticalObjectToSync(item);
            Engine.SyncAll();
        }

        public void Dispose()
        {
            if (!SyncRSACore.IsRSARunning())
                Host.Start();
        }
    }

    public class EngineTests(HostProcess host) : HostTests(host)
    {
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

            engine.CanSync = true;
            Assert.True(engine.ObjectUtils.CanSync && engine.AnalyticalAttributesUtils.CanSync && engine.LoadsUtils.CanSync && engine.ResultUtils.CanSync);

            Host.Stop();
            engine.CanSync = true;
            Assert.False(engine.ObjectUtils.CanSync || engine.AnalyticalAttributesUtils.CanSync || engine.LoadsUtils.CanSync || engine.ResultUtils.CanSync);
            Assert.Null(engine.ObjectUtils.GetNextFreeID());
            Assert.Null(engine.LoadsUtils.GetNextFreeID());
        }

        [Fact]
        public void SyncAllRunsEveryStepAndTheViewIsRefreshedOnceAfterIt()
        {
            var refreshes = App.Project.ViewMngr.Refreshes;
            SyncFrame();
            Assert.Equal([5, 4, 1], new[] { Structure.Nodes.GetAll().Count, Structure.Bars.GetAll().Count, Structure.Objects.GetAll().Count });
            Assert.True(Engine.RefereshView());
            Assert.False(Engine.RefereshView());
            Assert.Equal(refreshes + 1, App.Project.ViewMngr.Refreshes);

            Assert.True(Engine.Close());
            Assert.True(Engine.ReleaseAll());
            Assert.False(Engine.RefereshView());
        }

        [Fact]
        public void SyncAllJoinsTheMessagesOfTheStepsThatFail()
        {
            Engine.ObjectUtils = null;
            Engine.LoadsUtils = null;
            var error = Assert.Throws<Exception>(() => Engine.SyncAll());
            Assert.Equal(2, error.Message.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Length);
        }

        [Fact]
        public void TheEngineRefusesAMissingHostAndAnotherProjectType()
        {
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
            var objects = (DynamoSimRSASync.Utils.ObjectUtils)Engine.ObjectUtils;
            objects.RemoveAnalyticalObjectToSync(new Bar(8, N[0], N[1]));
            objects.RemoveAnalyticalObjectToSync(B[3]);
            objects.ModifyAnalyticalObjectToSync(new Node(9, 1, 1, 1));
            objects.ModifyAnalyticalObjectToSync(new Node(1, 0, 0, -1));
            Assert.False(objects.SyncObjects());

            Assert.Equal(0, Structure.Bars.Exist(4));
            Assert.Equal(-1, ((RobotNode)Structure.Nodes.Get(1)).Z);
            Assert.Collection(NewLogs,
                log => Assert.Equal((Log.LogCategory.Sync, Log.LogElementType.Bar, 8), (log.Category, log.ElementType, log.ElementIds.Single())),
                log => Assert.Equal((Log.LogCategory.Modified, Log.LogElementType.Node, 9), (log.Category, log.ElementType, log.ElementIds.Single())));

            Engine.CanSync = false;
            Assert.False(objects.AddAnalyticalObjectToSync(N[0]));
        }
    }

    public class LabelTests(HostProcess host) : HostTests(host)
    {
        private void MakeLabel(IRobotLabelType type, string name)
        {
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
            labels.SetLabel(B[0], 3, "Unknown");
            Engine.SyncAll();
            Assert.Equal([1, 2, 3, 4, 5], Engine.ObjectUtils.GetCurrentLabels()[0]["Fixed"]);
            Assert.Equal([1], Engine.ObjectUtils.GetCurrentLabels()[12]["Slab"]);
            var refused = NewLogs.Single();
            Assert.Equal((Log.LogElementType.Bar, 1), (refused.ElementType, refused.ElementIds.Single()));

            labels.SetLabel(N[0], 0, "None");
            labels.SetLabel(P, 12, "None");
            Engine.SyncAll();
            Assert.Equal([2, 3, 4, 5], Engine.ObjectUtils.GetCurrentLabels()[0]["Fixed"]);
            Assert.Empty(Engine.ObjectUtils.GetCurrentLabels()[12]);
        }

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
        }

        [Fact]
        public void GammaSetsTheBarRotationAndAMissingBarIsLogged()
        {
            SyncFrame();
            Engine.AnalyticalAttributesUtils.SetGamma(B[2], 45);
            Engine.AnalyticalAttributesUtils.SetGamma(new Bar(9, N[0], N[1]), 45);
            Engine.SyncAll();
            Assert.Equal(45, ((RobotBar)Structure.Bars.Get(3)).Gamma);
            Assert.Equal([9], NewLogs.Single().ElementIds.Distinct());
        }

        [Fact]
        public void NamesAreAvailableFromTheHostsListAndNoneOnlyWhereItRemoves()
        {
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
            Assert.Equal(["IPE 300"], labels.LoadAttributes(["IPE 300", "NOPE 1"], 3));
            Assert.Equal(["IPE 300"], labels.GetAllRSALabel(3));
            Assert.Empty(labels.LoadAttributes(["IPE 300"], 0));
        }
    }
}
