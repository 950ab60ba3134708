/*
 * Turns analytics events into calls on the ADP client. The factory maps each event type to one of
 * these trackers, and the public Track takes the client from the ADPTrackerFactory and hands the
 * event to the virtual Track. Each subclass casts the event to its own type and chooses which
 * client methods to call. The base Track sends a waypoint named by category and action, carrying
 * Description, Value and the event's own parameters. Lifecycle events also drive the client
 * session: Start opens it, and End, Exception or Crash close it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Autodesk.Analytics.Core;
using Autodesk.Analytics.Events;

using Autodesk.ADPDesktopSDK.Facets;

namespace Autodesk.Analytics.ADP
{
    /// <summary>
    /// All event trackers get this property
    /// </summary>
    internal class ADPEventTracker : IEventTracker
    {
        /// <summary>
        /// The factory check runs outside the try, so a factory of another type throws to the
        /// caller. Any exception from the per-event Track is swallowed, and that event is dropped.
        /// </summary>
        public void Track(IAnalyticsEvent @event, IEventTrackerFactory factory)
        {
            var input = ValidateInput<ADPTrackerFactory>(factory, "factory");

            try
            {
                Track(@event, input.Client);
            }
            catch { }
        }
        
        /// <summary>
        /// Tracks an event
        /// </summary>
        /// <param name="event"></param>
        /// <param name="client"></param>
        protected virtual void Track(IAnalyticsEvent @event, IAnalyticsClient client)
        {
            // Description and Value go in first, so an event parameter with either name is skipped
            // when parameters are merged.
            var eventParams = new Dictionary<string, object>
            {
                [nameof(@event.Description)] = @event.Description ,
                [nameof(@event.Value)] = @event.Value
            };

            CollectAnalyticsEventParams(@event, ref eventParams);

            client.TrackEvent(@event.Category, @event.Action, eventParams);
        }

        /// <summary>
        /// Collects the parameters from an AnalyticsEvent
        /// </summary>
        /// <param name="event"></param>
        /// <param name="eventParams"></param>
        protected void CollectAnalyticsEventParams(IAnalyticsEvent @event, ref Dictionary<string, object> eventParams)
        {
            // Does nothing when the event, its Parameters or the target dictionary is null. Keys
            // already present are kept: with Value 3 and Parameters {Value: 5, Mode: "x"}, Value
            // stays 3 and Mode is added.
            if (@event?.Parameters != null && eventParams != null)
            {
                foreach (var param in @event.Parameters)
                {
                    if (eventParams.ContainsKey(param.Key) == false)
                    {
                        eventParams.Add(param.Key, param.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Tries to convert input to certain type. Throws exception if input is wrong.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="input"></param>
        /// <param name="argName"></param>
        /// <returns></returns>
        protected T ValidateInput<T>(object input, string argName)
        {
            // A null input reaches the ArgumentException below. An input of another type fails at
            // this cast with InvalidCastException instead.
            var value = (T)input;
            if (value == null)
            {
                throw new ArgumentException(string.Format("{0} type expected", typeof(T).Name), argName);
            }

            return value;
        }
    }

    internal class TimedTracker : ADPEventTracker
    {
        private void TrackTimedEvent(TimedEvent timedEvent, IAnalyticsClient client)
        {
            var eventParams = new Dictionary<string, object>
            {
                [nameof(timedEvent.Description)] = timedEvent.Description,
                ["TimeSpan"] = timedEvent.Time,
                [nameof(timedEvent.Value)] = timedEvent.Value
            };

            CollectAnalyticsEventParams(timedEvent, ref eventParams);

            // Timed events use VariableName rather than Action as the waypoint name, and add the
            // elapsed time under "TimeSpan".
            client.TrackEvent(timedEvent.Category, timedEvent.VariableName, eventParams);
        }

        protected override void Track(IAnalyticsEvent @event, IAnalyticsClient client)
        {
            var timedEvent = ValidateInput<TimedEvent>(@event, "@event");

            // Only the Start and Import states go through the plain base waypoint; every other
            // state is sent as a timed waypoint.
            if (timedEvent.State != ApplicationState.Start && timedEvent.State != ApplicationState.Import)
            {
                TrackTimedEvent(timedEvent, client);
                return;
            }

            base.Track(timedEvent, client);
        }
    }

    internal class ApplicationLifeCycleTracker : ADPEventTracker
    {
        private void TrackLifeCycleEvent(ApplicationLifeCycleEvent lifecycle, IAnalyticsClient client)
        {
            string action = lifecycle.State.ToString();

            client.TrackEvent(lifecycle.Category, action, new Dictionary<string, object>
            {
                [nameof(lifecycle.VariableName)] = lifecycle.VariableName ,
                [nameof(lifecycle.Description)] = lifecycle.Description,
                ["TimeSpan"] = lifecycle.Time
            });
        }

        protected override void Track(IAnalyticsEvent @event, IAnalyticsClient client)
        {
            var lifecycle = ValidateInput<ApplicationLifeCycleEvent>(@event, "@event");

            switch (lifecycle.State)
            {
                case ApplicationState.Start:
                    // Start opens the client session and tracks nothing; the client ignores a
                    // Start while a session is already open.
                    client.Start(lifecycle.Product, lifecycle.User, lifecycle.HostInfo);
                    return;

                case ApplicationState.End:
                    // The event is tracked before Stop because the client returns -1 for any
                    // tracking call once it is stopped.
                    TrackLifeCycleEvent(lifecycle, client);
                    client.Stop();
                    break;

                case ApplicationState.Import:
                    TrackLifeCycleEvent(lifecycle, client);
                    break;
                case ApplicationState.Exception:
                case ApplicationState.Crash:
                    // The crash is reported to the SDK first, then the lifecycle waypoint is sent,
                    // then the session closes. States not listed in this switch are ignored.
                    client.OnCrash();
                    TrackLifeCycleEvent(lifecycle, client);
                    client.Stop();
                    break;
            }
        }
    }

    internal class ScreenTracker : ADPEventTracker
    {
        protected override void Track(IAnalyticsEvent @event, IAnalyticsClient client)
        {
            var screen = ValidateInput<ScreenViewEvent>(@event, "@event");
            // A screen view becomes a waypoint named by the view name, with no attributes beyond
            // the client's host name and app version.
            client.TrackEvent(screen.Category, screen.ViewName, null);
        }
    }

    internal class HeartBeatTracker : ADPEventTracker
    {
        protected override void Track(IAnalyticsEvent @event, IAnalyticsClient client)
        {
            var ping = ValidateInput<HeartBeatEvent>(@event, "@event");
            // The activity type selects either the machine or the user heartbeat in the client.
            client.TrackActivityStatus(ping.ActivityType);
        }
    }

    internal class FileTracker : ADPEventTracker
    {
        protected override void Track(IAnalyticsEvent @event, IAnalyticsClient client)
        {
            var fileOp = ValidateInput<FileOperationEvent>(@event, "@event");
            
            // Each file operation produces two records: a waypoint from the base Track, then a
            // file-access event with size and extension.
            base.Track(fileOp, client);

            client.TrackFileEvent(fileOp.FileSize, fileOp.FilePath, fileOp.FileAction);
        }

    }

    internal class ExceptionTracker : ADPEventTracker
    {
        protected override void Track(IAnalyticsEvent @event, IAnalyticsClient client)
        {
            // This class should never get used by Dynamo since
            // the information DDS needs for exception reports is not available!
            // The ApplicationLifeCycleEvent is used to inform DDS about app crash instead.
            var exc = ValidateInput<ExceptionEvent>(@event, "@event");

            var description = exc.Description;
            var parts = description.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            
            description = parts.Take(51).Aggregate(new StringBuilder(),
                (s,x) => s.AppendLine(x)).ToString();

            client.TrackEvent(exc.Category,
                exc.Action, new Dictionary<string, object>
                {
                    ["Frames"] = description,
                    ["IsFatal"] = exc.IsFatal
                });
        }
    }
}
