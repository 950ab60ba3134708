/*
 * Process-wide analytics hub, reached through a lazily created, thread-safe singleton. StartUp
 * creates the ApplicationLifeCycleEvent and tracks it; until then Track drops every event, and
 * IsInitialized, Product and User report nothing. Each tracked event first goes into the
 * lifecycle's recent-event log and is then offered to every registered factory, whose tracker runs
 * unless that factory's filter returns false. ShutDown disposes the singleton, which ends the
 * lifecycle and clears factories and filters, so factories and filters must be registered again
 * after a later StartUp.
 */
using Autodesk.Analytics.Events;
using System;
using System.Collections.Generic;
namespace Autodesk.Analytics.Core
{
    public class Service : IDisposable
    {
        /// <summary>
        /// Keyed by IEventTrackerFactory.UniqueName.
        /// </summary>
        private Dictionary<string, IEventTrackerFactory> factories;
        private readonly Dictionary<string, Func<bool>> trackerFilters;
        private ApplicationLifeCycleEvent lifecycle;


        private Service()
        {
            factories = new Dictionary<string, IEventTrackerFactory>();

            trackerFilters = new Dictionary<string, Func<bool>>();
        }

        internal IEnumerable<IEventTrackerFactory> TrackerFactories
        {
            get { return factories.Values; }
        }

        public static Service Instance
        {
            get { return instance.Value; }
        }

        public void Register(IEventTrackerFactory factory)
        {
            if (factory == null)
                throw new System.ArgumentNullException("factory");
            IEventTrackerFactory existingFactory = null;

            // Registering the same instance again just rewrites its entry; a different instance
            // under a name already in use throws.
            if (factories.TryGetValue(factory.UniqueName, out existingFactory) &&
                existingFactory != factory)
            {
                throw new InvalidOperationException(string.Format("{0} is already registered", factory.UniqueName));
            }
            factories[factory.UniqueName] = factory;
        }

        public IEventTrackerFactory GetTrackerFactory(string name)
        {
            IEventTrackerFactory trackerFactory = null;

            if (!factories.TryGetValue(name, out trackerFactory))
            {
                return null;
            }                

            return trackerFactory;
        }

        public bool Unregister(string name)
        {
            return factories.Remove(name);
        }

        public void AddTrackerFactoryFilter(string trackerName, Func<bool> filter)
        {
            // Dictionary.Add throws ArgumentException if that name already has a filter. A null
            // filter is accepted; in Track the ?. then yields null rather than false, so that
            // factory still tracks.
            trackerFilters.Add(trackerName, filter);
        }

        public void Track(AnalyticsEvent analyticsEvent)
        {
            if (!IsInitialized)
                return;

            // The lifecycle's own Track also arrives here, and OnEvent ignores it by reference
            // equality.
            if (lifecycle != null)
                lifecycle.OnEvent(analyticsEvent);

            foreach (var factory in TrackerFactories)
            {
                var tracker = factory.CreateTracker(analyticsEvent);
                if (tracker == null)
                    continue;
                try
                {
                    // A factory with no filter entry makes this lookup throw KeyNotFoundException,
                    // and a filter may throw too. Both are swallowed, so in either case the
                    // tracker still runs.
                    if (trackerFilters[factory.UniqueName]?.Invoke() == false)
                        continue;
                }
                catch (System.Exception)
                {
                    // Ignored
                }
                tracker.Track(analyticsEvent, factory);
            }
        }

        public static bool IsInitialized
        {
            get
            {
                // Reading Instance creates the singleton on first use. Initialized means StartUp
                // has run and ShutDown has not run since.
                return Instance.lifecycle != null;
            }
        }

        public static ProductInfo Product
        {
            get
            {
                if (!IsInitialized)
                    return null;
                return Instance.lifecycle.Product;
            }
        }

        public static UserInfo User
        {
            get
            {
                if (!IsInitialized)
                    return null;
                return Instance.lifecycle.User;
            }
        }

        [Obsolete("This function is obsoleted, please use the other version")]
        public static void StartUp(ProductInfo product, UserInfo user, TimeSpan? idleThreshold = null)
        {
            // When no threshold is given, quiet spells longer than 30 minutes count as idle.
            Instance.lifecycle = new ApplicationLifeCycleEvent(product, user, idleThreshold ?? TimeSpan.FromMinutes(30));
            // lifecycle is assigned before tracking, so IsInitialized is already true and this
            // Start event reaches the trackers.
            Instance.lifecycle.Track();
        }

        public static void StartUp(ProductInfo product, UserInfo user, HostContextInfo hostContextInfo, TimeSpan? idleThreshold = null)
        {
            Instance.lifecycle = new ApplicationLifeCycleEvent(product, user, hostContextInfo, idleThreshold ?? TimeSpan.FromMinutes(30));
            Instance.lifecycle.Track();
        }

        public static void TrackException(Exception ex, bool isFatal)
        {
            if (Instance.lifecycle == null)
                throw new InvalidOperationException("Service has not started yet!!");
            Instance.lifecycle.OnException(ex, isFatal);
        }

        public static void ShutDown()
        {
            if (Instance.lifecycle == null)
                throw new InvalidOperationException("Service has not started yet!!");
            // Only the singleton's state is disposed; the Lazy keeps the same instance, so StartUp
            // can run again afterwards.
            Instance.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            if (lifecycle != null)
            {
                // Disposing the lifecycle first lets its final idle and End events pass through
                // Track while factories are still registered; clearing before this would drop
                // them.
                lifecycle.Dispose();
                lifecycle = null;
                factories.Clear();
                trackerFilters.Clear();
            }

        }

        /// <summary>
        /// The true argument makes creation thread-safe, so concurrent first callers share one
        /// Service.
        /// </summary>
        private static Lazy<Service> instance = new Lazy<Service>(() => new Service(), true);
    }


    /// <summary>
    /// Optional parent and session identifiers that the newer StartUp overload stores on the
    /// lifecycle event's HostInfo.
    /// </summary>
    public class HostContextInfo
    {
        public string ParentId { get; set; }

        public string SessionId { get; set; }
    }
}
