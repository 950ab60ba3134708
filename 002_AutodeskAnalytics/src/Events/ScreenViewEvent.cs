/*
 * An untimed event that names a viewed screen; its category defaults to "ScreenView", and ToString
 * reads "ScreenView." followed by the view name.
 */
using Autodesk.Analytics.Core;
namespace Autodesk.Analytics.Events
{
    public class ScreenViewEvent : AnalyticsEvent
    {
        public ScreenViewEvent(string view)
        {
            this.ViewName = view;
        }

        public string ViewName
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("ScreenView.{0}", ViewName);
        }
    }
}
