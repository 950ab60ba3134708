using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Autodesk.Analytics.ADP
{
    /// <summary>
    /// Static class to do ADP SDK Version Checks during App Initialization
    /// </summary>
    internal static class ADPSDKVersioningUtils
    {
        /// <summary>
        /// Check Version compatibility at App Initialization
        /// </summary>
        static ADPSDKVersioningUtils()
        {
            // Runs once per process. Any exception during the check leaves collection disabled
            // instead of failing type initialization.
            try
            {
                AreADPVersionsCompatible = CheckADPSDKVersionCompatibility();
            }
            catch { AreADPVersionsCompatible = false; }
        }
        /// <summary>
        /// Get the path where ADP dlls live
        /// </summary>
        /// <returns></returns>
        public static string GetADPAnalyticsDllDir()
        {
            var type = typeof(ADPClient);

            // Going through a Uri and then unescaping turns percent-encoded characters, such as
            // %20 for a space, back into a plain file system path. The location is made a file
            // Uri first: a builder given a bare rooted path takes it for a host name on this machine.
            var uri = new UriBuilder(new Uri(type.Assembly.Location));

            var path = Uri.UnescapeDataString(uri.Path);

            var ret = Path.GetFullPath(path);

            var directory = Directory.GetParent(ret);

            return directory.FullName;
        }

        /// <summary>
        /// Get the Version of a dll
        /// </summary>
        /// <param name="dllPath"></param>
        /// <returns></returns>
        public static Version GetDLLVersion(string dllPath)
        {
            // This throws if the file has no file version string or it does not parse, and that
            // failure is caught by the static constructor.
            var fileVersion = FileVersionInfo.GetVersionInfo(dllPath).FileVersion;
            return new Version(fileVersion);
        }

        /// <summary>
        /// Check if ADP Versions are compatible
        /// </summary>
        /// <returns>True if ADP Versions are compatible</returns>
        private static bool CheckADPSDKVersionCompatibility()
        {
            //Get All Loaded Assemblies
            var allloadedAssemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();

            //Get All Loaded Native Modules
            var loadedModules = Process.GetCurrentProcess().Modules;

            //The Analytics.Net wrapper comes with the SDK
            //So the matching version of the SDK will be present along with it.
            //There is no need to use the ADPSDK version in code
            var adpAnalyticsDir= ADPSDKVersioningUtils.GetADPAnalyticsDllDir();

            // The wrapper expected here is the one beside this assembly; its version is the
            // minimum needed.
            var loadedWrapperDll = Path.Combine(adpAnalyticsDir, "AdpSDKCSharpWrapper.dll");

            var wrapperVersion = ADPSDKVersioningUtils.GetDLLVersion(loadedWrapperDll);

            //Find the latest version from among loaded modules
            foreach (var asm in allloadedAssemblies)
            {
                var aName = asm.GetName();
                // Only the first loaded wrapper assembly matching this name is compared; it must
                // be at least the version on disk. For example, 2.1 is fine against 2.0, but 1.9
                // fails.
                if (aName.Name == "AdpSDKCSharpWrapper")
                {
                    var thisVer = GetDLLVersion(asm.Location);
                    if (wrapperVersion.CompareTo(thisVer) <= 0)
                    {
                        //Version we loaded is the latest
                        break;
                    }
                    else //Version of SDK loaded is not compatible with this plugin
                    {
                        return false;
                    }
                }
            }

            // The native core module must also be at least the wrapper version. If it is not
            // loaded yet, the check passes.
            for (int i = 0; i < loadedModules.Count; ++i)
            {
                var name = loadedModules[i].ModuleName;

                if (name == "AdpSDKCore.dll")
                {
                    var val = wrapperVersion.CompareTo(new Version(loadedModules[i].FileVersionInfo.FileVersion));

                    if (val <= 0)
                        return true;
                    else
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A public mutable field, read by every entry point; it stays false until the static
        /// constructor has run the check.
        /// </summary>
        public static bool AreADPVersionsCompatible = false;
    }
}
