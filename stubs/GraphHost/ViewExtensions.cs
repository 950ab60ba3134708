// Stand-in for the visual-programming host's view-extension API: what a view extension is handed
// when the host starts it and when its window is loaded, the host's preferences and paths, and the
// package manager that loads packages from the custom package folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Loader;
using Dynamo.Configuration;
using Dynamo.Controls;
using Dynamo.Core;
using Dynamo.Extensions;

namespace Dynamo.Wpf.Extensions
{
    public interface IViewExtension : IDisposable
    {
        string UniqueId { get; }

        string Name { get; }

        void Startup(ViewStartupParams viewStartupParams);

        void Loaded(ViewLoadedParams viewLoadedParams);

        void Shutdown();
    }

    public class ViewStartupParams
    {
        public ExtensionManager ExtensionManager { get; set; }

        public PreferenceSettings Preferences { get; set; }

        public CustomNodeManager CustomNodeManager { get; set; }
    }

    public class ViewLoadedParams
    {
        public StartupParams StartupParams { get; set; }

        public ViewStartupParams ViewStartupParams { get; set; }

        public DynamoWindow DynamoWindow { get; set; }
    }
}

namespace Dynamo.Extensions
{
    public class StartupParams
    {
        public PathManager PathManager { get; set; }

        public PreferenceSettings Preferences { get; set; }
    }

    public class ExtensionManager
    {
        public List<object> Extensions { get; } = new List<object>();
    }
}

namespace Dynamo.Configuration
{
    public class PreferenceSettings
    {
        public List<string> CustomPackageFolders { get; set; } = new List<string>();
    }
}

namespace Dynamo.Core
{
    public class PathManager
    {
        public List<string> PackagesDirectories { get; set; } = new List<string>();
    }

    public class CustomNodeManager
    {
    }
}

namespace Dynamo.Controls
{
    public class DynamoWindow
    {
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    /// <summary>
    /// The window's work queue: what is handed to it runs when the host runs the queue.
    /// </summary>
    public class Dispatcher
    {
        private readonly Queue<Action> queue = new Queue<Action>();

        public void BeginInvoke(Action action)
        {
            queue.Enqueue(action);
        }

        /// <summary>Host side: runs the queued work, as the window's thread does once it is free.</summary>
        public void RunQueue()
        {
            while (queue.Count > 0)
                queue.Dequeue()();
        }
    }
}

namespace Dynamo.PackageManager
{
    public class LoadPackageParams
    {
        public PreferenceSettings Preferences { get; set; }
    }

    public class PackageManagerExtension
    {
        public PackageLoader PackageLoader { get; set; } = new PackageLoader();
    }

    /// <summary>
    /// Loads each package of the custom package folders: every assembly in the package's folder,
    /// in a load context of the package's own.
    /// </summary>
    public class PackageLoader
    {
        /// <summary>Host side: the folders of the packages loaded, in order.</summary>
        public List<string> LoadedPackages { get; } = new List<string>();

        /// <summary>Host side: the names of the assemblies loaded.</summary>
        public List<string> LoadedAssemblies { get; } = new List<string>();

        public void LoadCustomNodesAndPackages(LoadPackageParams loadPackageParams, CustomNodeManager customNodeManager)
        {
            foreach (var folder in loadPackageParams.Preferences.CustomPackageFolders.Where(Directory.Exists).Except(LoadedPackages).ToList())
            {
                var context = new AssemblyLoadContext(folder);
                foreach (var file in Directory.GetFiles(folder, "*.dll").OrderBy(f => f))
                    LoadedAssemblies.Add(context.LoadFromAssemblyPath(file).GetName().Name);
                LoadedPackages.Add(folder);
            }
        }
    }
}
