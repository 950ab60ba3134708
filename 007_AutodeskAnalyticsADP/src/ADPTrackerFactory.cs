using Autodesk.Analytics.Core;
using Autodesk.Analytics.Events;

namespace Autodesk.Analytics.ADP
{
    /// <summary>
    /// ADP TrackerFactory.
    /// </summary>
    public class ADPTrackerFactory : TrackerFactory
    {
        /// <summary>
        /// The name of ADP factory. Use the name for the 
        /// further reference to the factory.
        /// </summary>
        public static readonly string Name = "ADP-Analytics";

        /// <summary>
        /// Unique property
        /// </summary>
        public override string UniqueName
        {
            get { return Name; }
        }

        /// <summary>
        /// Client for DDS communication
        /// </summary>
        internal IAnalyticsClient Client { get; private set; }

        /// <summary>
        /// CTOR
        /// </summary>
        public ADPTrackerFactory()
            :this(new ADPClient())
        {
        }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="adpClient"></param>
        internal ADPTrackerFactory(IAnalyticsClient adpClient)
        {
            // With incompatible versions, Client stays null and no trackers are registered.
            if (ADPSDKVersioningUtils.AreADPVersionsCompatible)
            {
                Client = adpClient;
                Initialize();
            }
        }

        /// <summary>
        /// Initialize the factory: register all event handlers
        /// </summary>
        internal void Initialize()
        {
            // Each event type is routed to its tracker; the generic AnalyticsEvent goes to the
            // base tracker.
            Register<ApplicationLifeCycleEvent, ApplicationLifeCycleTracker>();
            Register<ExceptionEvent, ExceptionTracker>();
            Register<TimedEvent, TimedTracker>();

            Register<AnalyticsEvent, ADPEventTracker>();
            Register<ScreenViewEvent, ScreenTracker>();
            Register<HeartBeatEvent, HeartBeatTracker>();
            Register<FileOperationEvent, FileTracker>();
        }
    }
}
