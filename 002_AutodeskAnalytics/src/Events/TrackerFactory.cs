/*
 * A base factory that maps event types to trackers. CreateTracker looks up the event's exact
 * runtime type and then each base type in turn, so a tracker registered for a base event class
 * also covers subclasses that lack their own entry. If the search leaves the IAnalyticsEvent
 * hierarchy, it returns a shared tracker that does nothing.
 */
using Autodesk.Analytics.Core;
using System;
using System.Collections.Generic;
namespace Autodesk.Analytics.Events
{
    public abstract class TrackerFactory : IEventTrackerFactory
    {
        private class NullTracker : IEventTracker
        {
            public void Track(IAnalyticsEvent @event, IEventTrackerFactory factory)
            {
            }
        }

        private static readonly IEventTracker DefaultTracker = new NullTracker();

        public abstract string UniqueName { get; }

        private Dictionary<Type, IEventTracker> trackers = new Dictionary<Type, IEventTracker>();


        public void Register<Event, Tracker>()
            where Event : IAnalyticsEvent
            where Tracker : IEventTracker, new()
        {
            Register<Event>(new Tracker());
        }

        public void Register<Event>(IEventTracker tracker)
            where Event : IAnalyticsEvent
        {
            Type type = typeof(Event);
            // Add throws ArgumentException if the type already has a tracker.
            trackers.Add(type, tracker);
        }

        public virtual IEventTracker CreateTracker(IAnalyticsEvent @event)
        {
            if (@event == null)
                throw new ArgumentNullException("@event");

            return FindTrackerOfType(@event.GetType());
        }

        private IEventTracker FindTrackerOfType(Type type)
        {
            // Walking up past the last event class reaches object, which fails this test and ends
            // the recursion. Only class types are walked, so an entry keyed by an interface is
            // never found.
            if (!typeof(IAnalyticsEvent).IsAssignableFrom(type))
                return DefaultTracker;

            if (!trackers.TryGetValue(type, out IEventTracker tracker))
            {
                return FindTrackerOfType(type.BaseType);
            }
            return tracker;
        }
    }
}
