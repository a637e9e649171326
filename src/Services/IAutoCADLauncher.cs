using log4net;
using FenroNor.PlantToolLogger;

namespace PlantBatch.Services
{
    /// <summary>
    /// Represents an AutoCAD launcher abstraction that can detect AutoCAD executables and start them with a batch file.
    /// </summary>
    public interface IAutoCADLauncher
    {
        /// <summary>
        /// Decides whether a step's executable should be started through this launcher.
        /// </summary>
        bool IsAutoCADExecutable(string executable);
        /// <summary>
        /// Takes the path of a generated batch file to run inside AutoCAD.
        /// </summary>
        void StartBatch(string batchFileName);
    }
}
