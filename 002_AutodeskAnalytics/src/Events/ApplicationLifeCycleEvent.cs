/*
 * A session-long timed event that tracks Start at StartUp, Exception or Crash through OnException,
 * and End on disposal while still running. Service passes every other tracked event to OnEvent,
 * which keeps the most recent 20 event names for the description and restarts the owned IdleEvent,
 * so gaps longer than the threshold are reported as idle time. Disposing also disposes the idle
 * event, before the session ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Analytics.Core;

namespace Autodesk.Analytics.Events
{
    public class ApplicationLifeCycleEvent : TimedEvent
    {
        public static readonly string LifeCycleCategory = "ApplicationLifecycle";
        public static readonly string UptimeVariable = "Uptime";

        private readonly IdleEvent idle;

        /// <summary>
        /// Counts every recorded event and is never reset; it only tells whether the queue is empty
        /// or already holds 20 names.
        /// </summary>
        int eventCount = 0;
        private readonly Queue<string> recentEvents = new Queue<string>();

        [Obsolete("This constructor is obsoleted, please use the other version")]
        public ApplicationLifeCycleEvent(ProductInfo product, UserInfo user, TimeSpan idleThreshold)
        {
            VariableName = UptimeVariable;
            Product = product;
            User = user;
            // Each lifecycle instance gets a fresh GUID, so every StartUp begins a new session id.
            SessionId = Guid.NewGuid().ToString();
            idle = new IdleEvent(idleThreshold);
            Category = LifeCycleCategory;
        }

        public ApplicationLifeCycleEvent(ProductInfo product, UserInfo user, HostContextInfo hostContextInfo, TimeSpan idleThreshold)
        {
            VariableName = UptimeVariable;
            Product = product;
            User = user;
            SessionId = Guid.NewGuid().ToString();
            HostInfo = hostContextInfo;
            idle = new IdleEvent(idleThreshold);
            Category = LifeCycleCategory;
        }

        public void OnException(Exception ex, bool isFatal)
        {
            // A fatal exception becomes Crash and closes the uptime span at this moment; after a
            // non-fatal one the application runs on, so the state returns to Start once tracked.
            State = ApplicationState.Exception;
            if (isFatal)
            {
                State = ApplicationState.Crash;
                EndedAt = DateTimeOffset.Now;
            }

            var ev = new ExceptionEvent(ex, isFatal);
            ev.Track();

            Track();
            if (!isFatal)
                State = ApplicationState.Start;
        }

        public override void Track()
        {
            if (eventCount > 0)
            {
                // The recent names are joined with ", ", e.g. "Command.Open, ScreenView.Home".
                // With a count of zero the queue is empty and Aggregate would throw, which is why
                // the check is there.
                Description = recentEvents.Aggregate((x, y) => string.Format("{0}, {1}", x, y));
            }

            base.Track();
        }

        public override string Action
        {
            // The same event reports Start, Exception, Crash or End depending on its current
            // State.
            get { return State.ToString(); }
        }

        internal void OnEvent(IAnalyticsEvent @event)
        {
            // Idle events must be skipped: idle.Track tracks through Service, and Service calls
            // back into this method before StartedAt is reset, which would recurse without end.
            if (Equals(@event) || @event is IdleEvent)
                return;

            // The postfix test starts dropping the oldest name at the 21st event, when the count
            // is 20 before the increment, so the queue holds at most 20 names.
            if (eventCount++ >= 20)
                recentEvents.Dequeue();

            var action = "";

            // An AnalyticsEvent uses its own ToString (e.g. "Command.Save"), while other
            // implementations are named Category.Action.
            if (@event is AnalyticsEvent)
                action = @event.ToString();
            else
                action = string.Format("{0}.{1}", @event.Category, @event.Action);

            recentEvents.Enqueue(action);

            // Reports the gap since the previous event if it exceeds the threshold, then restarts
            // the idle clock.
            idle.Track();
        }

        public ProductInfo Product { get; private set; }
        public UserInfo User { get; private set; }
        public HostContextInfo HostInfo { get; set; }
        public string SessionId { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}.{1}", Category, Action);
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            // The idle event is disposed before the base ends the session, so the final idle span
            // is tracked before the End event.
            idle.Dispose();
            base.Dispose(disposing);
        }
    }
}
