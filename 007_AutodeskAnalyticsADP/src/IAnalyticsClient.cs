using System;
using System.Collections.Generic;
using Autodesk.Analytics.Events;

namespace Autodesk.Analytics.ADP
{
    /// <summary>
    /// Not an actual interface to ADP: Simple interface to use when communicating to ADP
    /// Inorder to make testable
    /// </summary>
    internal interface IAnalyticsClient
    {
        /// <summary>
        /// Start the ADP
        /// </summary>
        void Start(Autodesk.Analytics.Core.ProductInfo prodInfo,
            Autodesk.Analytics.Core.UserInfo userInfo,
            Autodesk.Analytics.Core.HostContextInfo hostInfo);

        /// <summary>
        /// Stop ADP
        /// </summary>
        void Stop();

        /// <summary>
        /// Asks ADP to notify DDS about crash
        /// </summary>
        int OnCrash(uint crashCount = 0, int upTime = 0, int callUpTime = 0, string userGUID = null);

        /// <summary>
        /// Tracks a waypoint event
        /// </summary>
        int TrackEvent(string eventCategory, string eventName, string attrName, Object attrValue);

        /// <summary>
        /// Tracks a waypoint event
        /// </summary>
        int TrackEvent(string eventCategory, string eventName, Dictionary<string, object> attributes = null);

        /// <summary>
        /// Tracks a file event
        /// </summary>
        int TrackFileEvent(int fileSize, string filePath, FileOperationEvent.Actions fileAction);

        /// <summary>
        /// Tracks a heartbeat event
        /// </summary>
        int TrackActivityStatus(string activityType);
    }
}
