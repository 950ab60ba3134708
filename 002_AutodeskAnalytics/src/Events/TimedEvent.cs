/*
 * An event with a start time, an optional end time and a State that serves as its Action. It
 * either starts now in Start state or is built already finished from a duration. End stamps the
 * end time, switches to End and tracks. Dispose does the same only while the event is still in
 * Start, so a using block reports an open span once.
 */
using System;
namespace Autodesk.Analytics.Events
{
    public class TimedEvent : AnalyticsEvent, IDisposable
    {
        public DateTimeOffset? EndedAt
        {
            get; set;
        }

        public DateTimeOffset StartedAt
        {
            get; set;
        }

        public virtual TimeSpan Time
        {
            // An open span measures up to now and keeps growing; once EndedAt is set, the value
            // stays fixed.
            get { return (EndedAt ?? DateTimeOffset.Now) - StartedAt; }
        }

        public ApplicationState State
        {
            get;
            protected set;
        }

        public string VariableName
        {
            get;
            set;
        }

        public TimedEvent()
        {
            StartedAt = DateTimeOffset.Now;
            State = ApplicationState.Start;
        }

        public TimedEvent(TimeSpan time)
        {
            EndedAt = DateTimeOffset.Now;
            State = ApplicationState.End;
            // EndedAt is set first so the start can be backdated from it; e.g. a 90-second time
            // gives a Time of exactly 90 seconds.
            StartedAt = EndedAt.Value - time;
        }

        public void End()
        {
            EndedAt = DateTimeOffset.Now;
            State = ApplicationState.End;
            Track();
        }

        protected override Enum GetAction()
        {
            return State;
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

            if (State == ApplicationState.Start)
                End();
        }

        public override string ToString()
        {
            return string.Format("{0}.{1}", Category, VariableName);
        }
    }
}
