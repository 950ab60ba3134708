/*
 * Wraps an ADP desktop SDK session for one product run: Start builds product metadata, opens a
 * session and records the user, and every later SDK call passes the stored SessionId. The
 * Initialized flag gates everything else. The tracking, crash and heartbeat methods return -1
 * without calling the SDK until Start has succeeded, and again after Stop. Waypoints carry a
 * component name built from category and event name, plus the host name and app version captured
 * in Start. File events send only an extension and a size.
 */
using System;
using System.Collections.Generic;

using Autodesk.ADPDesktopSDK;
using Autodesk.ADPDesktopSDK.Facets;

using Autodesk.Analytics.Events;

namespace Autodesk.Analytics.ADP
{
    using Core = Autodesk.ADPDesktopSDK.Facets.Core;

    /// <summary>
    /// Implements <see cref="IAnalyticsClient"/> for ADP Dds. Agnostic to DA.
    /// </summary>
    internal class ADPClient : IAnalyticsClient
    {
        /// <summary>
        /// Copied from the product info in Start and re-sent as attributes on every waypoint.
        /// </summary>
        private string HostName = string.Empty;
        private string AppVersion = string.Empty;

        /// <summary>
        /// Filled by the SDK's Initialize call and passed to every later SDK call; it is internal
        /// so the UI class can query collection state for the same session.
        /// </summary>
        internal string SessionId;
        /// <summary>
        /// True only while a session is open: it is set from the Initialize result and cleared by
        /// Stop.
        /// </summary>
        bool Initialized;

        /// <summary>
        /// Default ctor
        /// </summary>
        public ADPClient() { }

        /// <summary>
        /// Start the client.
        /// </summary>
        public void Start(Autodesk.Analytics.Core.ProductInfo prodInfo, 
            Autodesk.Analytics.Core.UserInfo userInfo,
            Autodesk.Analytics.Core.HostContextInfo hostInfo
            )
        {
            // A second Start while a session is open does nothing, so the first call's product and
            // user data stay in effect.
            if (Initialized)
                return;

            var product = new Product
            {
                ProductLineName = prodInfo.ProductLineName,
                ProductId = prodInfo.Id,
                ProductIdProvider = prodInfo.ProductIdProvider,
                ProductBuildId = prodInfo.BuildId,
                ProductReleaseId = prodInfo.ReleaseId,
                ProductMasterId = prodInfo.MasterId
            };

            //ADS provides hostname and version fields in CORE/COMPONENT facets.
            HostName = prodInfo.Name;
            AppVersion = prodInfo.AppVersion;

            // The same two values are also attached to each waypoint in TrackEvent.
            product.SetProductMeta("AppVersion", AppVersion);
            product.SetProductMeta("HostName", HostName);

            // Parent session metadata is added only when a host context is given and both its
            // SessionId and ParentId are non-empty; having one without the other adds neither.
            if (hostInfo!=null && string.IsNullOrEmpty(hostInfo.SessionId)==false && string.IsNullOrEmpty(hostInfo.ParentId)==false)
            {
                product.SetProductMeta("ADDIN_PARENT_SESSIONID", hostInfo.SessionId);
                product.SetProductMeta("ADDIN_PARENT_ID", hostInfo.ParentId);
            }

            // The SDK reports success as 0. Any other code leaves Initialized false, so every
            // tracking call keeps returning -1 and Start can be tried again.
            Initialized = 0 == ADPDesktopSDKAPI.Initialize(product, out SessionId);

            if (Initialized)
            {
                var user = new User
                {
                    UserInfo = new List<User.UserInfoData>()
                };

                // Fixed provider label under which the user id from UserInfo is registered;
                // LoggedIn is always sent as true.
                const string ProviderName = "Dynamo_User_Id";

                var userInfoData = new User.UserInfoData
                {
                    ProviderName = ProviderName,
                    UserId = userInfo.Id,
                    LoggedIn = true
                };

                user.UserInfo = new List<User.UserInfoData> { userInfoData };

                // User information is sent only after a successful Initialize.
                ADPDesktopSDKAPI.SetUserInformation(user);
            }
        }

        /// <summary>
        /// Stop the client - Stops the ADP session. 
        /// </summary>
        public void Stop()
        {
            // Exceptions from UnInitialize are swallowed and Initialized is cleared in every case.
            // After Stop the tracking methods return -1, and Start can open a new session.
            try
            {
                if (Initialized)
                {
                    ADPDesktopSDKAPI.UnInitialize(this.SessionId);
                }
            }
            catch { }
            Initialized = false;
        }

        /// <summary>
        /// Reports crash to ADP
        /// </summary>
        /// <param name="crashCount"></param>
        /// <param name="upTime"></param>
        /// <param name="callUpTime"></param>
        /// <param name="userGUID"></param>
        /// <returns></returns>
        public int OnCrash(uint crashCount = 0, int upTime= 0, int callUpTime=0, string userGUID=null)
        {
            if (!Initialized)
                return -1;

            // Default zeros and null are forwarded as they are, and the SDK's return code goes
            // back to the caller.
            return ADPDesktopSDKAPI.OnCrash(SessionId, crashCount, upTime, callUpTime, userGUID);
        }

        /// <summary>
        /// Track waypoints.
        /// </summary>
        /// <param name="eventCategory"></param>
        /// <param name="eventName"></param>
        /// <param name="attrName"></param>
        /// <param name="attrValue"></param>
        /// <returns></returns>
        public int TrackEvent(string eventCategory, string eventName, string attrName, Object attrValue)
        {
            // A null attrName makes the Dictionary initializer throw ArgumentNullException before
            // anything is tracked.
            var attributes = new Dictionary<string, object>
            {
                { attrName, attrValue }
            };

            return TrackEvent(eventCategory, eventName, attributes);
        }

        /// <summary>
        /// Track waypoints with attributes
        /// </summary>
        /// <param name="eventCategory"></param>
        /// <param name="eventName"></param>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public int TrackEvent(string eventCategory, string eventName, Dictionary<string, object> attributes=null)
        {
            if (!Initialized)
                return -1;

            // The event has the Track type and is scoped to both application and component; the
            // Component facet below carries the waypoint data.
            var core = new Core(null) {
                Type = Core.TypeEnum.Track,
                Scope = Core.ScopeEnum.Application | Core.ScopeEnum.Component
            };

            var comp = core.Facet<Component>();
            // For example, category "Node" and event "Run" give the component name "DYN.Node.Run".
            // The UI class builds the same pattern when it checks whether collection is enabled.
            comp.ComponentName = "DYN." + eventCategory + "." + eventName;
            comp.ComponentType = "waypoint";

            if (attributes != null)
            {
                foreach (var attr in attributes)
                {
                    // Each value is sent as its ToString text, and a null value is passed as null.
                    comp.SetComponentAttribute(attr.Key, attr.Value?.ToString());
                }
            }

            // Track host name and app version
            comp.SetComponentAttribute("HostName", HostName);
            // These two are set after the caller's attributes, so they are applied last.
            comp.SetComponentAttribute("AppVersion", AppVersion);

            return ADPDesktopSDKAPI.TrackEvent(SessionId, core, null);
        }

        /// <summary>
        /// Track file operations
        /// </summary>
        /// <param name="fileSize"></param>
        /// <param name="filePath"></param>
        /// <param name="fileAction"></param>
        /// <returns></returns>
        public int TrackFileEvent(int fileSize, string filePath, FileOperationEvent.Actions fileAction)
        {
            if (!Initialized)
                return -1;

            var extension = string.Empty;

            try
            {
                // Path.GetExtension returns the dot and suffix, so "model.txt" gives ".txt", and
                // it returns an empty string when there is no extension. If it throws, the event
                // is dropped and -1 is returned.
                extension = System.IO.Path.GetExtension(filePath);
            }
            catch (Exception)
            {
                return -1 ;
            }

            var core = new Core(null) { Type = Core.TypeEnum.FileAccess };

            // Each action maps to one fixed scope combination; any unlisted action falls through to
            // File | Read.
            switch (fileAction)
            {
                case FileOperationEvent.Actions.FileOpen:
                    core.Scope = Core.ScopeEnum.File | Core.ScopeEnum.Read;
                    break;
                case FileOperationEvent.Actions.FileRead:
                    core.Scope = Core.ScopeEnum.File | Core.ScopeEnum.Read;
                    break;
                case FileOperationEvent.Actions.FileClose:
                    core.Scope = Core.ScopeEnum.File | Core.ScopeEnum.Read;
                    break;
                case FileOperationEvent.Actions.Clone:
                    core.Scope = Core.ScopeEnum.File | Core.ScopeEnum.Write;
                    break;
                case FileOperationEvent.Actions.Export:
                    core.Scope = Core.ScopeEnum.File | Core.ScopeEnum.CacheLocation;
                    break;
                case FileOperationEvent.Actions.Import:
                    core.Scope = Core.ScopeEnum.File | Core.ScopeEnum.CacheLocation;
                    break;
                case FileOperationEvent.Actions.Create:
                    core.Scope = Core.ScopeEnum.File | Core.ScopeEnum.Remote;
                    break;
                case FileOperationEvent.Actions.Update:
                    core.Scope = Core.ScopeEnum.File | Core.ScopeEnum.Write;
                    break;
                case FileOperationEvent.Actions.FileWrite:
                    core.Scope = Core.ScopeEnum.File | Core.ScopeEnum.Write;
                    break;
                default:
                    core.Scope = Core.ScopeEnum.File | Core.ScopeEnum.Read;
                    break;
            }

            // Only the extension and the size are sent: the content id is a fixed string, and the
            // path itself never leaves this method.
            var content = core.Facet<Autodesk.ADPDesktopSDK.Facets.Content>();

            content.ContentId = "FILE_ID";
            content.ContentType = extension;
            content.ContentSize = fileSize;

            return ADPDesktopSDKAPI.TrackEvent(SessionId, core, null);
        }

        /// <summary>
        /// Track heartbeat
        /// </summary>
        /// <param name="activityType"></param>
        /// <returns></returns>
        public int TrackActivityStatus(string activityType=null)
        {
            if (!Initialized)
                return -1;

            // "machine" in any letter case selects the machine heartbeat; null or any other text
            // selects the user heartbeat.
            var heartBeatType = activityType != null && activityType.ToLower().Equals("machine") ? 
                ADPDesktopSDKAPI.HeartBeatType.heart_beat_type_machine : 
                ADPDesktopSDKAPI.HeartBeatType.heart_beat_type_user;

            return ADPDesktopSDKAPI.HeartBeat(SessionId, heartBeatType);
        }
    }    
}
