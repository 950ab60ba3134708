using Autodesk.ADPDesktopSDK;
using Autodesk.ADPDesktopSDK.Facets;
using Autodesk.Analytics.ADP;
using Autodesk.Analytics.Core;
using Autodesk.Analytics.Events;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The parts' process-wide state: the analytics service, the log and the analysis host, whose
    /// stand-in process runs while the collection does.
    /// </summary>
    [CollectionDefinition("Process state", DisableParallelization = true)]
    public class ProcessState : ICollectionFixture<HostProcess>
    {
    }

    /// <summary>
    /// Each test is a new process of the host application: the SDK holds nothing and no service runs.
    /// </summary>
    [Collection("Process state")]
    public class AnalyticsTests : IDisposable
    {
        public AnalyticsTests()
        {
            // Every test starts from an empty SDK, because the SDK's sessions and counters are
            // process-wide. The counts asserted for DialogsShown and ConsentQueries are taken from
            // zero.
            ADPDesktopSDKAPI.Reset();
        }

        public void Dispose()
        {
            // ShutDown throws when the service is not running, as the last test shows. Tests that
            // already shut down would otherwise fail here.
            if (Service.IsInitialized)
                Service.ShutDown();
            // The factory is removed so that the next test's Start can register it again.
            Service.Instance.Unregister(ADPTrackerFactory.Name);
        }

        private static Session Start(HostContextInfo host = null)
        {
            Service.Instance.Register(new ADPTrackerFactory());
            Service.StartUp(new ProductInfo { Name = "Host", Id = "P1", AppVersion = "2.0", BuildId = "b7" }, new UserInfo("u1"),
                host ?? new HostContextInfo { SessionId = "s", ParentId = "p" });
            // Single throws unless StartUp opened exactly one session since the Reset.
            return ADPDesktopSDKAPI.Sessions.Single();
        }

        private static List<string> Names(Session session)
        {
            // Only Track events are named here. Heartbeats go to session.HeartBeats, and
            // file-access events are checked separately.
            return session.Events.Where(e => e.Type == Core.TypeEnum.Track).Select(e => e.Facet<Component>().ComponentName).ToList();
        }

        [Fact]
        public void StartUpOpensASessionAndShutDownSendsTheEndAndClosesIt()
        {
            var session = Start();
            Assert.True(session.IsOpen);
            Assert.Equal("P1", session.Product.ProductId);
            Assert.Equal("b7", session.Product.ProductBuildId);
            // The host's ParentId appears under ADDIN_PARENT_ID.
            Assert.Equal("p", session.Product.Meta["ADDIN_PARENT_ID"]);
            Assert.Equal("u1", session.User.UserInfo.Single().UserId);

            Service.ShutDown();
            Assert.False(session.IsOpen);
            // After shutdown the end event is the only tracked event, and the session is closed.
            Assert.Equal(["DYN.ApplicationLifecycle.End"], Names(session));
        }

        [Fact]
        public void ParentSessionMetadataNeedsBothHostIds()
        {
            var session = Start(new HostContextInfo { SessionId = "s" });
            // With only SessionId set and no ParentId, the parent-session key is left out.
            // HostName still comes from the product name.
            Assert.False(session.Product.Meta.ContainsKey("ADDIN_PARENT_SESSIONID"));
            Assert.Equal("Host", session.Product.Meta["HostName"]);
        }

        [Fact]
        public void EventsReachTheSdkAsTheTrackersShapeThem()
        {
            var session = Start();
            AnalyticsEvent.Create("Graph", "Run", "d", 3).Track();
            // The expected list shows this block yields two events, Save and an ExecutionTime.
            // Index 3 is therefore the ExecutionTime from Create, which carries 2 seconds as
            // "00:00:02".
            using (var command = new CommandEvent("Save"))
                command.Track();
            CommandEvent.Create("Open", TimeSpan.FromSeconds(2)).Track();
            new ScreenViewEvent("Library").Track();
            // "Machine" and "user" map to the machine and user heartbeat types despite their
            // different casing.
            new HeartBeatEvent("Machine").Track();
            new HeartBeatEvent("user").Track();
            new FileOperationEvent { FilePath = "a/model.dyn", FileSize = 10, FileAction = FileOperationEvent.Actions.FileOpen }.Track();
            // An export is scoped as File | CacheLocation, not Read or Write.
            new FileOperationEvent { FilePath = "b.csv", FileSize = 5, FileAction = FileOperationEvent.Actions.Export }.Track();
            new FileOperationEvent { FilePath = "c.dyn", FileSize = 1, FileAction = FileOperationEvent.Actions.FileRead }.Track();
            new FileOperationEvent { FilePath = "c.dyn", FileSize = 1, FileAction = FileOperationEvent.Actions.FileWrite }.Track();

            Assert.Equal(["DYN.Graph.Run", "DYN.Command.Save", "DYN.Command.ExecutionTime", "DYN.Command.ExecutionTime",
                "DYN.ScreenView.Library", "DYN.FileOperation.FileOpen", "DYN.FileOperation.Export", "DYN.FileOperation.FileRead",
                "DYN.FileOperation.FileWrite"], Names(session));
            var run = session.Events[0].Facet<Component>();
            Assert.Equal("3", run.Attributes["Value"]);
            Assert.Equal("Host", run.Attributes["HostName"]);
            Assert.Equal("2.0", run.Attributes["AppVersion"]);
            Assert.Equal("00:00:02", session.Events[3].Facet<Component>().Attributes["TimeSpan"]);
            Assert.Equal([ADPDesktopSDKAPI.HeartBeatType.heart_beat_type_machine, ADPDesktopSDKAPI.HeartBeatType.heart_beat_type_user], session.HeartBeats);

            var files = session.Events.Where(e => e.Type == Core.TypeEnum.FileAccess).ToList();
            Assert.Equal(Core.ScopeEnum.File | Core.ScopeEnum.Read, files[0].Scope);
            // ContentType is the extension of FilePath, and ContentSize is FileSize.
            Assert.Equal(".dyn", files[0].Facet<Content>().ContentType);
            Assert.Equal(10, files[0].Facet<Content>().ContentSize);
            Assert.Equal(Core.ScopeEnum.File | Core.ScopeEnum.CacheLocation, files[1].Scope);
            Assert.Equal(Core.ScopeEnum.File | Core.ScopeEnum.Read, files[2].Scope);
            Assert.Equal(Core.ScopeEnum.File | Core.ScopeEnum.Write, files[3].Scope);
        }

        [Fact]
        public void NothingIsTrackedBeforeStartUpAfterShutDownOrWhenTheFilterSaysNo()
        {
            // This event is tracked before StartUp and is dropped.
            new ScreenViewEvent("Early").Track();
            var session = Start();
            // A filter returning false drops events while the session is still open.
            Service.Instance.AddTrackerFactoryFilter(ADPTrackerFactory.Name, () => false);
            new ScreenViewEvent("Filtered").Track();
            Assert.Empty(session.Events);
            Service.ShutDown();
            new ScreenViewEvent("Late").Track();
            Assert.Empty(session.Events);
        }

        [Fact]
        public void TheLifecycleDescriptionListsTheLastTwentyEvents()
        {
            var session = Start();
            // 25 views go in and the description keeps the last 20, so it starts at V5 (25 - 20 =
            // 5).
            for (int i = 0; i < 25; i++)
                new ScreenViewEvent("V" + i).Track();
            Service.ShutDown();

            var recent = session.Events.Last().Facet<Component>().Attributes["Description"].Split(", ");
            Assert.Equal(20, recent.Length);
            Assert.Equal("ScreenView.V5", recent[0]);
        }

        [Fact]
        public void AFatalExceptionIsSentWithItsFramesCutThenTheCrashAndTheSessionEnds()
        {
            var session = Start();
            // 80 frame lines go in, and the sent Frames attribute holds 51 non-empty lines.
            var frames = string.Join(Environment.NewLine, Enumerable.Range(0, 80).Select(i => "at frame " + i));
            // Fatal is true here, so a Crash event follows the exception and the session closes.
            Service.TrackException(new AggregateException(new Exception(frames)), true);

            Assert.Equal(["DYN.Exception.Exception", "DYN.ApplicationLifecycle.Crash"], Names(session));
            var sent = session.Events[0].Facet<Component>().Attributes["Frames"];
            Assert.Equal(51, sent.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Length);
            Assert.Single(session.Crashes);
            Assert.False(session.IsOpen);
        }

        [Fact]
        public void AfterANonFatalExceptionTheLifecycleStillEndsWhenDisposed()
        {
            // The lifecycle event is built directly, with no running service.
            var lifecycle = new ApplicationLifeCycleEvent(new ProductInfo(), new UserInfo("u1"), new HostContextInfo(), TimeSpan.FromMinutes(30));
            lifecycle.OnException(new InvalidOperationException(), false);
            lifecycle.Dispose();
            // A non-fatal exception does not end the lifecycle, so Dispose still moves it to End
            // and stamps EndedAt.
            Assert.Equal((ApplicationState.End, true), (lifecycle.State, lifecycle.EndedAt.HasValue));
        }

#pragma warning disable CS0618
        [Fact]
        public void ConsentIsAskedAgainUntilTheUserAnswers()
        {
            // These ADPAnalyticsUI members are obsolete, hence the suppressed CS0618.
            var ui = new ADPAnalyticsUI();
            Assert.True(ui.IsProviderAvailable());
            Assert.True(ui.ShowOptInDialog());
            Assert.Equal(1, ADPDesktopSDKAPI.DialogsShown);

            // While consent is unanswered, this call makes three consent queries. Once the user
            // has answered, either way, it makes one.
            Assert.False(ui.IsOptedIn(3, 1));
            Assert.Equal(3, ADPDesktopSDKAPI.ConsentQueries);
            ui.SetOptedIn(false);
            Assert.False(ui.IsOptedIn(3, 1));
            Assert.Equal(4, ADPDesktopSDKAPI.ConsentQueries);
            ui.SetOptedIn(true);
            Assert.True(ui.IsOptedIn(3, 1));
        }

        [Fact]
        public void DisablingStopsCollectionForTheProcess()
        {
            var ui = new ADPAnalyticsUI();
            var session = Start();
            Assert.True(ui.IsCollectionEnabled("Run", "Graph"));
            // Disabling also drops events for the session that is already open.
            Assert.True(ui.DisableADPForProcessLifetime());
            Assert.False(ui.IsCollectionEnabled("Run", "Graph"));
            new ScreenViewEvent("After").Track();
            Assert.Empty(session.Events);
        }
#pragma warning restore CS0618

        [Fact]
        public void TheServiceRefusesWhatItChecks()
        {
            Assert.Throws<ArgumentNullException>(() => Service.Instance.Register(null));
            // TrackException and ShutDown throw before StartUp, and a second ShutDown throws as
            // well.
            Assert.Throws<InvalidOperationException>(() => Service.TrackException(new Exception(), true));
            Assert.Throws<InvalidOperationException>(() => Service.ShutDown());
            Start();
            Assert.Throws<InvalidOperationException>(() => Service.Instance.Register(new ADPTrackerFactory()));
            Service.ShutDown();
            Assert.Throws<InvalidOperationException>(() => Service.ShutDown());
        }
    }
}
