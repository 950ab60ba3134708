/*
 * Drives the usage-analytics flow from the host's side: it checks provider and opt-in state and
 * opts in, registers a tracker factory, starts the service with product, user and session details,
 * tracks several kinds of events and one caught exception, then shuts the service down. Afterwards
 * it walks the recorded sessions and prints each event's facets, the heartbeats and the crash
 * count.
 */
using Autodesk.ADPDesktopSDK;
using Autodesk.ADPDesktopSDK.Facets;
using Autodesk.Analytics.ADP;
using Autodesk.Analytics.Core;
using Autodesk.Analytics.Events;

namespace Example
{
    /// <summary>
    /// Parts 002 and 007: the host application's usage analytics, sent to the SDK stand-in.
    /// </summary>
    internal static class AnalyticsExample
    {
        public static void Run()
        {
            Console.WriteLine("== 002/007 usage analytics ==");
            var ui = new ADPAnalyticsUI();
            Console.WriteLine($"provider available: {ui.IsProviderAvailable()}, dialog shown: {ui.ShowOptInDialog()}");
#pragma warning disable CS0618
            Console.WriteLine($"opted in before answering: {ui.IsOptedIn(2, 10)}");
            ui.SetOptedIn(true);
            Console.WriteLine($"opted in after answering yes: {ui.IsOptedIn(2, 10)}");
#pragma warning restore CS0618

            Service.Instance.Register(new ADPTrackerFactory());
            var product = new ProductInfo { Name = "ExampleHost", Id = "EXH", AppVersion = "3.1", BuildId = "3.1.0.77", ReleaseId = "3.1" };
            Service.StartUp(product, new UserInfo("user-42"), new HostContextInfo { SessionId = "host-session", ParentId = "host" });
            Console.WriteLine($"collection enabled for Graph.Run: {ui.IsCollectionEnabled("Run", "Graph")}");

            AnalyticsEvent.Create("Graph", "Run", "a graph run", 3).Track();
            using (var command = new CommandEvent("Save"))
                command.Track();
            CommandEvent.Create("Open", TimeSpan.FromSeconds(2)).Track();
            new ScreenViewEvent("Library").Track();
            new HeartBeatEvent("machine").Track();
            new HeartBeatEvent("user").Track();
            new FileOperationEvent { FilePath = "model.dyn", FileSize = 2048, FileAction = FileOperationEvent.Actions.FileOpen }.Track();
            new FileOperationEvent { FilePath = "model.dyn", FileSize = 4096, FileAction = FileOperationEvent.Actions.FileWrite }.Track();
            try
            {
                throw new InvalidOperationException("example failure");
            }
            catch (Exception ex)
            {
                Service.TrackException(ex, true);
            }
            Service.ShutDown();

            // Sessions are read only after ShutDown, so the printout covers everything tracked
            // above.
            foreach (var session in ADPDesktopSDKAPI.Sessions)
            {
                Console.WriteLine($"session {session.Product.ProductId} user {session.User.UserInfo[0].UserId} open {session.IsOpen} " +
                    $"meta {string.Join(", ", session.Product.Meta.Select(m => m.Key + "=" + m.Value))}");
                foreach (var core in session.Events)
                {
                    // Any event that isn't of type Track is read as having a Content facet and
                    // printed as a file event.
                    if (core.Type == Core.TypeEnum.Track)
                    {
                        var component = core.Facet<Component>();
                        // The Frames attribute is left out of each printed attribute list.
                        Console.WriteLine($"  {component.ComponentName} {string.Join(", ", component.Attributes.Where(a => a.Key != "Frames").Select(a => a.Key + "=" + a.Value))}");
                    }
                    else
                    {
                        var content = core.Facet<Content>();
                        Console.WriteLine($"  file {core.Scope} {content.ContentType} {content.ContentSize} bytes");
                    }
                }
                Console.WriteLine($"  heartbeats {string.Join(", ", session.HeartBeats)}; crashes {session.Crashes.Count}");
            }
            Console.WriteLine($"disabled for the process: {ui.DisableADPForProcessLifetime()}");
        }
    }
}
