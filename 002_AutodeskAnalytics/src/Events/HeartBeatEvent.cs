/*
 * An untimed event that carries an activity type; its category defaults to "HeartBeat", and
 * ToString reads "HeartBeatEvent." followed by the activity type.
 */
using Autodesk.Analytics.Core;
namespace Autodesk.Analytics.Events
{
    public class HeartBeatEvent : AnalyticsEvent
    {
        public HeartBeatEvent(string activityType)
        {
            this.ActivityType = activityType;
        }

        public string ActivityType
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("HeartBeatEvent.{0}", ActivityType);
        }
    }
}
