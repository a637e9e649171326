using System.Reflection;

namespace FenroNor.PlantTools.AssemblyResolution
{
    /// <summary>
    /// Finds an assembly that the runtime could not load in the shared library folders. It lives in
    /// the exe because it is what finds those libraries.
    /// </summary>
    internal static class PlantToolsAssemblyResolver
    {
        /// <summary>
        /// The folders are searched in their order for the requested simple name plus ".dll"; the
        /// first file found is loaded. Returns null when no folder has it.
        /// </summary>
        public static Assembly? ResolveViaAppDomain(ResolveEventArgs args, List<string> directories)
        {
            var fileName = new AssemblyName(args.Name).Name + ".dll";
            var path = directories.Select(directory => Path.Combine(directory, fileName)).FirstOrDefault(File.Exists);
            return path == null ? null : Assembly.LoadFrom(path);
        }
    }
}
