// Stand-in for the maker's shared logging helper (FenroNor.PlantToolLogger): hands out log4net loggers
// from the repository the program creates and configures at start-up.
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using log4net;

namespace FenroNor.PlantToolLogger
{
    public static class LogHelper
    {
        private static string? _mainRepositoryName;

        /// <summary>
        /// Creates the log4net repository named after the assembly (unless it exists). The main one
        /// becomes the repository every later <see cref="Log"/> call writes to.
        /// </summary>
        public static void CreateRepository(Assembly assembly, bool isMainLogResource)
        {
            var name = assembly.GetName().Name;
            if (!LogManager.GetAllRepositories().Any(r => r.Name == name))
                LogManager.CreateRepository(name);
            if (isMainLogResource)
                _mainRepositoryName = name;
        }

        /// <summary>The logger of the calling type, in the main repository once there is one.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILog Log()
        {
            var caller = new StackFrame(1).GetMethod()?.DeclaringType ?? typeof(LogHelper);
            var repository = _mainRepositoryName;
            return repository != null && LogManager.GetAllRepositories().Any(r => r.Name == repository)
                ? LogManager.GetLogger(repository, caller)
                : LogManager.GetLogger(caller);
        }
    }
}
