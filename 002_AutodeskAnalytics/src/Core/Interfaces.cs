/*
 * Contracts for the analytics pipeline: an event carries category, action, description, optional
 * value and parameters, and can track itself. A factory with a unique name chooses a tracker for
 * each event, and that tracker receives the event along with the factory that chose it.
 */
using System;
using System.Collections.Generic;
namespace Autodesk.Analytics.Core
{
    public interface IAnalyticsEvent
    {
        IEnumerable<KeyValuePair<string, object>> Parameters { get; }

        string Description { get; set; }

        string Action { get; }

        string Category { get; set; }

        int? Value { get; set; }

        void Track();
    }

    public interface IEventTracker
    {
        void Track(IAnalyticsEvent @event, IEventTrackerFactory factory);
    }

    public interface IEventTrackerFactory
    {
        string UniqueName { get; }

        IEventTracker CreateTracker(IAnalyticsEvent @event);
    }

    public interface IAnalyticsUI
    {
        bool ShowOptInDialog(string lang = "en", bool isDuringAppStartup = false, /*HWND*/ IntPtr? parentWindow = null);

        /// <summary>
        /// The retry count and sleep duration are passed straight to the implementation, which
        /// decides how they apply.
        /// </summary>
        bool IsOptedIn(int numRetries, int sleepDuration);

        void SetOptedIn(bool val);

        bool IsProviderAvailable();
    }
}
