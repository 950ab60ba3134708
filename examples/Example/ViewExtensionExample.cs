using Dynamo.Configuration;
using Dynamo.Controls;
using Dynamo.Core;
using Dynamo.Extensions;
using Dynamo.PackageManager;
using Dynamo.Wpf.Extensions;
using DynamoSimPluginViewExtension;

namespace Example
{
    /// <summary>
    /// Part 004: plays the visual-programming host that starts the view extension and loads its
    /// window, then runs the window's queue.
    /// </summary>
    internal static class ViewExtensionExample
    {
        public static void Run()
        {
            Console.WriteLine("== 004 view extension ==");
            var extension = new SimPluginViewExtension();
            var packages = Directory.CreateTempSubdirectory("packages").FullName;
            Console.WriteLine("bundled package folders: " + string.Join(", ", extension.GetPacketAssemblyPaths()));

            var (loader, preferences) = Load(extension, [Path.Combine(packages, "missing"), packages]);
            Console.WriteLine("custom package folders: " + string.Join(", ", preferences.CustomPackageFolders));
            Console.WriteLine("loaded assemblies: " + string.Join(", ", loader.LoadedAssemblies));

            Console.WriteLine("again, with the package installed in the packages directory:");
            (loader, _) = Load(extension, [Path.GetDirectoryName(extension.GetPacketAssemblyPaths()[0])]);
            Console.WriteLine("loaded assemblies: " + loader.LoadedAssemblies.Count);
            Directory.Delete(packages, true);
        }

        /// <summary>
        /// Starts the extension and loads its window as the host does; returns what the host's
        /// package loader and preferences hold once the window's queue has run.
        /// </summary>
        internal static (PackageLoader, PreferenceSettings) Load(IViewExtension extension, List<string> packagesDirectories)
        {
            var preferences = new PreferenceSettings();
            var packageManager = new PackageManagerExtension();
            var startup = new ViewStartupParams { Preferences = preferences, CustomNodeManager = new CustomNodeManager(), ExtensionManager = new ExtensionManager() };
            startup.ExtensionManager.Extensions.Add(packageManager);
            var window = new DynamoWindow();
            extension.Startup(startup);
            extension.Loaded(new ViewLoadedParams
            {
                StartupParams = new StartupParams { PathManager = new PathManager { PackagesDirectories = packagesDirectories }, Preferences = preferences },
                ViewStartupParams = startup,
                DynamoWindow = window
            });
            window.Dispatcher.RunQueue();
            return (packageManager.PackageLoader, preferences);
        }
    }
}
