using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using FenroNor.PlantToolsCommon;
using FenroNor.PlantToolsCommon.Cloud;

namespace PlantBatch.Services
{
    /// <summary>
    /// Prepares the per-batch cloud session for cloud and Vault projects: starts the cloud
    /// console when it is not running yet, logs in to the project and loads it.
    /// Returns null for other project types or when the console cannot be prepared.
    /// </summary>
    internal sealed class CloudDrawingService
    {
        private static log4net.ILog Log => FenroNor.PlantToolLogger.LogHelper.Log();

        public async Task<CloudSession> BeginSessionAsync(string projectPath, Form owner)
        {
            // An empty path counts as a normal project, which gets no cloud session.
            var projectType = string.IsNullOrEmpty(projectPath)
                ? ProjectType.Normal
                : ProjectUtilities.GetProjectType(projectPath);

            if (projectType != ProjectType.Cloud && projectType != ProjectType.Vault)
            {
                return null;
            }

            if (!CloudCliConsole.IsCloudSupportingAutoCADInstalled())
            {
                Dialogs.ShowAutoCADNotInstalledDialog();
                return null;
            }

            // The current process id identifies this app's console session in every
            // CloudCliConsole call.
            var appId = System.Diagnostics.Process.GetCurrentProcess().Id;
            var startedConsole = false;

            try
            {
                if (!CloudCliConsole.IsReady(appId))
                {
                    await CloudCliConsole.Start(appId, PlantBatchSettings.AutoCADVersion);
                    // Recorded so the session knows whether the console was started by this call.
                    startedConsole = true;
                }

                await CloudCliConsole.EnsureProjectLoggedIn(appId, projectPath);
                await CloudCliConsole.LoadProject(appId, projectPath);
            }
            catch (Exception ex)
            {
                // Any failure in start, login or load returns null. A console started above is
                // closed again, since no session is left to close it.
                Log.Error("Failed to start / load cloud console.", ex);
                if (startedConsole)
                    CloudCliConsole.Close(appId);
                return null;
            }

            // Checked again after loading and passed to the session.
            var consolePresent = CloudCliConsole.IsReady(appId);
            return new CloudSession(appId, projectPath, owner, startedConsole, consolePresent);
        }
    }
}
