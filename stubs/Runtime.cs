// Stand-in for the AutoCAD host's API (Autodesk.AutoCAD.Runtime): not the host, only what the plug-in calls.
namespace Autodesk.AutoCAD.Runtime
{
    using System;

    /// <summary>
    /// What the host calls on a loaded plug-in.
    /// </summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    public static class SystemObjects
    {
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }

    public class DynamicLinker
    {
        /// <summary>
        /// The host's interface language; the host may set it.
        /// </summary>
        public int ProductLcid { get; set; } = 1033;

        /// <summary>
        /// A native module cannot be loaded here, so its path is written to the console.
        /// </summary>
        public bool LoadModule(string fileName, bool printErrors, bool loadAsDependency)
        {
            Console.WriteLine($"Module loaded: {fileName}");
            return true;
        }
    }
}
