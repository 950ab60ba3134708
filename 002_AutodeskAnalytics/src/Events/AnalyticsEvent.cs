/*
 * Base event: Category, Action, Description, optional Value and a name-to-object parameter bag,
 * with Track forwarding the event to the Service singleton. The plain Create sets a fixed action
 * string. Create<T> builds a subclass through its constructor and then overrides only the fields
 * the caller actually supplied. With no action string set, Action falls back to the subclass's
 * GetAction enum, rendered by name.
 */
using Autodesk.Analytics.Core;
using System;
using System.Collections.Generic;
namespace Autodesk.Analytics.Events
{
    public class AnalyticsEvent : IAnalyticsEvent
    {
        private enum State { Unknown }
        public static AnalyticsEvent Create(string category, string action, string description = "", int? value = null, IDictionary<string, object> parameters = null)
        {
            var analyticsEvent = new AnalyticsEvent { Category = category, action = action, Description = description, Value = value };

            // The parameters are copied into a new dictionary, so later changes to the caller's
            // dictionary do not reach the event.
            if (parameters != null) { analyticsEvent.parameters = new Dictionary<string, object>(parameters); }

            return analyticsEvent;
        }

        public static T Create<T>(Func<T> constructor, Enum category = null, string description = "", int? value = null, IDictionary<string, object> parameters = null)
             where T : AnalyticsEvent
        {
            var analyticsEvent = constructor();

            // An enum category is stored by name; a null category keeps the default derived from
            // the type name.
            if (category != null) { analyticsEvent.Category = category.ToString(); }
            if (!string.IsNullOrEmpty(description)) { analyticsEvent.Description = description; }
            if (value.HasValue) { analyticsEvent.Value = value.Value; }
            if (parameters != null) { analyticsEvent.parameters = new Dictionary<string, object>(parameters); }

            return analyticsEvent;
        }
        private Dictionary<string, object> parameters = new Dictionary<string, object>();

        protected string action = string.Empty;

        protected AnalyticsEvent()
        {
            // The default category is the runtime type name without a trailing "Event"; for
            // example, CommandEvent gives "Command" and ScreenViewEvent gives "ScreenView".
            Category = GetType().Name;
            if (Category.EndsWith("Event")) { Category = Category.Substring(0, Category.Length - 5); }
        }

        public string Description { get; set; }

        public virtual string Action
        {
            get
            {
                // An explicit action string from Create takes precedence over the enum from
                // GetAction.
                if (!string.IsNullOrEmpty(action)) { return action; }
                return GetAction().ToString();
            }
        }

        public string Category { get; set; }

        public int? Value { get; set; }

        public object this[string parameter]
        {
            // Reading a parameter that is missing throws KeyNotFoundException, while setting one
            // adds or replaces it.
            get { return parameters[parameter]; }
            set { parameters[parameter] = value; }
        }

        public IEnumerable<KeyValuePair<string, object>> Parameters { get { return parameters; } }

        public void SetParameter(string name, object value) { parameters[name] = value; }

        public virtual void Track()
        {
            Service.Instance.Track(this);
        }

        protected virtual Enum GetAction()
        {
            // Subclasses that neither override this nor set an action report "Unknown".
            return State.Unknown;
        }

        public override string ToString()
        {
            return string.Format("{0}.{1}", Category, Action);
        }
    }
}
