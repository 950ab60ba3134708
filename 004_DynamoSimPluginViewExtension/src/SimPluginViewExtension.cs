/*
 * Adds package folders listed in an XML file beside its own assembly to Dynamo's custom package
 * folders when the view loads, then asks the package manager's loader to load packages. Loaded
 * calls GetPacketPaths, which uses GetExtensionPath to turn each config entry into an absolute
 * path. That one list drives both steps: first a check against existing packages subfolders, then,
 * on the window's dispatcher, the folder registration. Startup, Shutdown and Dispose do nothing.
 */
using Dynamo.Wpf.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;
using Dynamo.Core;
using Dynamo.PackageManager;
using Dynamo.Configuration;

namespace DynamoSimPluginViewExtension
{
    public class SimPluginViewExtension : IViewExtension
    {
        /// <summary>
        /// Made once per instance, so every read gives the same ID.
        /// </summary>
        public string UniqueId { get; } = Guid.NewGuid().ToString();

        public string Name => "Sim Plugin View Extension";

        public void Dispose()
        {
            return;
        }

        public List<string> GetPacketAssemblyPaths()
        {
            return GetPacketPaths();
        }

        private string GetExtensionPath()
        {
            // The assembly location goes through a Uri and back to a local path, and its directory
            // is the folder that holds the config file.
            return Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().Location).LocalPath);
        }

        private List<string> GetPacketPaths()
        {
            var configPath = GetExtensionPath();
            const string configName = @"SimPlugInConfig.xml";
            var xmlDocPath = Path.Combine(configPath, configName);
            // A missing or malformed file throws here, and if there is no PacketLocation element,
            // root is null and the next Element call throws.
            var xmlDoc = XDocument.Load(xmlDocPath);
            var root = xmlDoc.Element("PacketLocation");
            var assemblyPaths = new List<string>();
            var pathNode = root.Element("AssemblyPaths");
            var extensionPath = GetExtensionPath();
            foreach (var item in pathNode.Elements())
            {
                // Each child's text, whatever its tag, is resolved against the extension folder,
                // so from C:\Ext\bin an entry "..\Packages" becomes C:\Ext\Packages, and a rooted
                // entry replaces the base.
                var fullpath = Path.GetFullPath(Path.Combine(extensionPath, item.Value));
                assemblyPaths.Add(fullpath);
            }
            return assemblyPaths;
        }

        public void Loaded(ViewLoadedParams viewLoadedParams)
        {
            // Checking is the folder structure already exists or the package has been installed before 
            var existingpacket = new List<string>();
            var paths = GetPacketPaths();
            foreach (var p in paths){
                var packagesfolders = viewLoadedParams.StartupParams.PathManager.PackagesDirectories;
                foreach (var folder in packagesfolders)
                {
                    try
                    {
                        var subfolders = Directory.GetDirectories(folder);
                        foreach (var subfolder in subfolders)
                        {
                            // This is an ordinal substring test on whole paths, so a configured
                            // C:\Pkgs\Sim matches the subfolder C:\Pkgs\Sim and also
                            // C:\Pkgs\SimExtra.
                            if (subfolder.Contains(p))
                            {
                                existingpacket.Add(subfolder);
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // A missing or unreadable packages directory is logged and skipped, so the
                        // other directories are still checked.
                        Console.WriteLine("The process GetDirectories({1}) failed: {0}", ex.ToString(), folder);
                    }
                }
            }

            // One match is enough to skip loading, and only the first match is reported.
            if (existingpacket.Count() != 0)
            {
                Console.WriteLine("folder structure exist in " + existingpacket.First());
                Console.WriteLine("Cannot load embedded package");
                return;
            }
            else
            {
                // The registration is queued to the window's UI thread, and the config is read
                // again when the queued work runs.
                viewLoadedParams.DynamoWindow.Dispatcher.BeginInvoke(() =>
                {
                    var fddPackageNames = GetPacketPaths();
                    foreach (var pname in fddPackageNames)
                    {
                        viewLoadedParams.StartupParams.Preferences.CustomPackageFolders.Add(pname);
                    }
                    // First() throws if no PackageManagerExtension is registered, and the ?. on
                    // the next call only covers a null PackageLoader.
                    var packageLoader = viewLoadedParams.ViewStartupParams.ExtensionManager.Extensions.OfType<PackageManagerExtension>().First().PackageLoader;

                    // The as cast hands the loader null if the manager is some other type.
                    packageLoader?.LoadCustomNodesAndPackages(
                        new LoadPackageParams
                        {
                            Preferences = viewLoadedParams.ViewStartupParams.Preferences,
                        },
                        viewLoadedParams.ViewStartupParams.CustomNodeManager as CustomNodeManager);
                });
            }

        }

        public void Shutdown()
        {
            return;
        }

        public void Startup(ViewStartupParams p)
        {
            return;
        }
    }
}
