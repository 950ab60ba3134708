/*
 * Measures quiet spells between events. Each Track reports the time since the last reset only when
 * it exceeds the threshold, then restarts the clock. Disposal closes the final span, reports it
 * under the same rule and marks the event ended.
 */
using System;

namespace Autodesk.Analytics.Events
{
    class IdleEvent : TimedEvent
    {
        private readonly TimeSpan threshold;

        public IdleEvent(TimeSpan threshold)
        {
            this.threshold = threshold;
            Category = ApplicationLifeCycleEvent.LifeCycleCategory;
            State = ApplicationState.Idle;
            VariableName = ApplicationState.Idle.ToString();
        }

        public override void Track()
        {
            // Time is read before the reset; e.g. with a 30-minute threshold, a 45-minute gap is
            // reported as 45 minutes.
            if (Time > threshold)
                base.Track();
            StartedAt = DateTimeOffset.Now;
        }

        public TimeSpan Threshold { get { return threshold; } }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            EndedAt = DateTimeOffset.Now;
            if (Time > threshold)
                base.Track();
            State = ApplicationState.End;
        }

        public override string ToString()
        {
            return string.Format("Idle:{0}s", (int)Time.TotalSeconds);
        }
    }
}
