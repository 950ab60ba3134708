using System.Linq;
using System.Threading;

using Autodesk.Analytics.Core;

using Autodesk.ADPDesktopSDK;
using Autodesk.ADPDesktopSDK.Facets;
using System;

namespace Autodesk.Analytics.ADP
{
    /// <summary>
    /// Provides UI to ADP Analytics
    /// </summary>
    public class ADPAnalyticsUI : IAnalyticsUI
    {
#region internal implementation for adpSDK
        /// <summary>
        /// Returns true only when the dialog call reports 0; any other status counts as failure.
        /// </summary>
        private bool internal_ShowOptInDialog(string lang, 
            bool isDuringAppStartup,
            IntPtr? parentWindow = null)
        {
            return ADPDesktopSDKAPI.DisplayDADialog(lang, isDuringAppStartup, parentWindow) == 0;
        }

        /// <summary>
        /// Returns the raw status from the SDK; IsOptedIn treats 0 as opted in, 4 as a final "no"
        /// and anything else as worth retrying.
        /// </summary>
        private int internal_IsOptedIn2()
        {
            var val = new JsonValue();

            return ADPDesktopSDKAPI.IsOptedIn(val);
        }

        private void internal_SetOptedIn(bool val)
        {
            var jsonVal= JsonValue.FromObject(val);

            ADPDesktopSDKAPI.SetOptedIn(jsonVal);
        }

        /// <summary>
        /// Static because it touches no instance state; success is a zero status.
        /// </summary>
        private static bool internal_DisableADP()
        {
            var val = ADPDesktopSDKAPI.DisableADP();
            return val == 0;
        }
        #endregion

        #region IAnalyticsUI
        /// <summary>
        /// Show DA Dialog.
        /// </summary>
        /// <param name="lang">Language code</param>
        /// <param name="isDuringAppStartup">Always true for Applications</param>
        /// <param name="parentWindow">A window which dialog will be painted over</param>
        /// <returns>True on success, False otherwise</returns>
        public bool ShowOptInDialog(string lang="en", 
            bool isDuringAppStartup=false, 
            IntPtr? parentWindow = null)
        {
            // Every public entry point checks this flag first, so an incompatible SDK is never
            // called and the method just reports false.
            if (ADPSDKVersioningUtils.AreADPVersionsCompatible)
            {
                try
                {
                    return internal_ShowOptInDialog(lang, isDuringAppStartup, parentWindow);
                }
                catch { }
            }
            return false;
        }

        /// <summary>
        /// Sets DA value.
        /// </summary>
        /// <param name="val">New value</param>
        [System.ObsoleteAttribute("Obsolete")]
        public void SetOptedIn(bool val)
        {
            // With incompatible versions or a throwing SDK call, the opt-in value is silently left
            // unchanged.
            if (ADPSDKVersioningUtils.AreADPVersionsCompatible)
            {
                try
                {
                    internal_SetOptedIn(val);
                }
                catch { }
            }
        }

        /// <summary>
        /// Gets DA value, with retry
        /// </summary>
        /// <param name="numRetries">Number of calls to ADP API to determine DA value</param>
        /// <param name="sleepDuration">Wait in milliseconds between ADP API calls</param>
        /// <returns>True if user opted in, False otherwise</returns>
        [System.ObsoleteAttribute("Obsolete")]
        public bool IsOptedIn(int numRetries, int sleepDuration)
        {
            if (ADPSDKVersioningUtils.AreADPVersionsCompatible)
            {
                // With numRetries of zero or less the loop never runs and the result is false. The
                // worst-case wait is about numRetries times sleepDuration milliseconds, e.g. 3
                // retries at 500 ms is 1.5 s.
                for (int i = 0; i < numRetries; i++)
                {
                    int val;
                    try
                    {
                        val = internal_IsOptedIn2();
                    }
                    catch
                    {
                        return false;
                    }

                    // Status 0 means opted in and 4 is a final answer; any other status sleeps and
                    // asks again.
                    if (val == 0)
                    {
                        return true;
                    }
                    else if (val == 4)
                    {
                        return false;
                    }
                    else
                    {
                        // The sleep also runs after the last attempt, before false is returned.
                        Thread.Sleep(sleepDuration);
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Is collection enabled
        /// </summary>
        /// <param name="action"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        internal bool IsCollectionEnabled(string action, string category)
        {
            // This assumes the tracker factory is registered and its client is an ADPClient;
            // otherwise the cast gives null and the next line throws.
            var trackFactory = Service.Instance.GetTrackerFactory(ADPTrackerFactory.Name) as ADPTrackerFactory;
            // The component name is built as "DYN.<category>.<action>", the same form TrackEvent
            // reports, so the check matches the events that are sent.
            var err= ADPDesktopSDKAPI.IsCollectionEnabled((trackFactory.Client as ADPClient).SessionId, "component_name", "DYN."+category+"."+action, null);
            return (err==0);
        }

        /// <summary>
        /// Disables All collections.
        /// Web calls are blocked from trying to communicate to ADS server for rest of the application's lifetime.
        /// </summary>
        /// <returns>True on success, false otherwise</returns>
        public bool DisableADPForProcessLifetime()
        {
            // Same guard as the other entry points: incompatible versions or an exception from the
            // SDK both give false.
            if (ADPSDKVersioningUtils.AreADPVersionsCompatible)
            {
                try
                {
                    return internal_DisableADP();
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Is ADP Available
        /// </summary>
        /// <returns>True if ADP communication components are compatible</returns>
        public bool IsProviderAvailable()
        {
            return ADPSDKVersioningUtils.AreADPVersionsCompatible;
        }
        #endregion
    }

}
