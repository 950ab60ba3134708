/*
 * Runs the view extension's package loading through the example loader against a fresh temporary
 * packages folder and records what it writes to the console. The constructor sends Console output
 * to a StringWriter. Dispose restores standard output and deletes the folder. xUnit builds a new
 * instance for each test, so each test gets its own folder and capture. The "Process state"
 * collection keeps these tests from running in parallel with others that redirect the console.
 */
using DynamoSimPluginViewExtension;
using Example;
using Xunit;

namespace Tests
{
    [Collection("Process state")]
    public class ViewExtensionTests : IDisposable
    {
        private readonly SimPluginViewExtension extension = new SimPluginViewExtension();
        private readonly string packages = Directory.CreateTempSubdirectory("packages").FullName;
        private readonly StringWriter console = new StringWriter();
        private readonly TextWriter stdout = Console.Out;

        public ViewExtensionTests()
        {
            Console.SetOut(console);
        }

        public void Dispose()
        {
            Console.SetOut(stdout);
            Directory.Delete(packages, true);
        }

        [Fact]
        public void TheConfiguredFoldersComeAsFullPathsBesideTheExtension()
        {
            Assert.Equal([Path.Combine(AppContext.BaseDirectory, "SimPackage")], extension.GetPacketAssemblyPaths());
        }

        [Fact]
        public void WithNoInstalledCopyTheBundledPackageIsRegisteredAndLoaded()
        {
            // A directory that does not exist and the empty temp folder are searched. The missing
            // path is expected to be reported on the console, and the bundled folder is expected
            // to be registered and its three assemblies loaded.
            var (loader, preferences) = ViewExtensionExample.Load(extension, [Path.Combine(packages, "missing"), packages]);
            Assert.Equal(extension.GetPacketAssemblyPaths(), preferences.CustomPackageFolders);
            Assert.Equal(["DynamoSimRSASync", "DynamoSimulationUtil", "Interop.RobotOM"], loader.LoadedAssemblies);
            Assert.Contains("missing", console.ToString());
        }

        [Fact]
        public void AnInstalledCopyInAnyPackagesDirectoryStopsTheLoad()
        {
            // The parent of the configured SimPackage folder is added as a packages directory, so
            // the extension should treat the package as already installed and refuse to load it.
            var installed = Path.GetDirectoryName(extension.GetPacketAssemblyPaths()[0]);
            var (loader, preferences) = ViewExtensionExample.Load(extension, [Path.Combine(packages, "missing"), packages, installed]);
            Assert.Empty(preferences.CustomPackageFolders);
            Assert.Empty(loader.LoadedPackages);
            Assert.Contains("Cannot load embedded package", console.ToString());
        }
    }
}
