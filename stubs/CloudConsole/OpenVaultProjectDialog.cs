// Stand-in for the maker's "open Vault project" dialog and its list item (FenroNor.PlantToolsCommon.Cloud):
// the user picks one of the Vault projects the cloud console lists, and the dialog downloads it into its
// local workspace (the Vault's enforced working folder, else Documents/Vault Projects, plus the Vault path).
using System.Threading.Tasks;
using FenroNor.PlantToolResources.Resources;

namespace FenroNor.PlantToolsCommon.Cloud
{
    /// <summary>One Vault project as the cloud console lists it.</summary>
    public sealed class VaultProjectItem
    {
        public string ProjectName { get; set; } = string.Empty;
        public string ProjectDescription { get; set; } = string.Empty;
        public string LastModified { get; set; } = string.Empty;
        public string VaultFolderPath { get; set; } = string.Empty;

        public override string ToString() =>
            $"{ProjectName}{(string.IsNullOrEmpty(ProjectDescription) ? string.Empty : " - " + ProjectDescription)}   ({VaultFolderPath}, {LastModified})";
    }

    public sealed class OpenVaultProjectDialog : CloudProjectDialog
    {
        private readonly ListBox _projects = new ListBox { Width = 480, Height = 200 };
        private readonly Label _server = new Label { AutoSize = true };
        private string _enforcedWorkingFolder = string.Empty;

        /// <summary>The downloaded project's .xml file once the dialog closed with OK.</summary>
        public string? ResultingProjectFilePath { get; private set; }

        private OpenVaultProjectDialog(int appId, AutoCADVersion version)
            : base(appId, version, PlantToolsResources.PPM_OpenVaultProject)
        {
            var content = new TableLayoutPanel { ColumnCount = 1, AutoSize = true, Dock = DockStyle.Fill };
            content.Controls.AddRange(new Control[] { _server, _projects });
            SetContent(content);

            Shown += async (_, _) => await LoadProjectsAsync();
            _projects.SelectedIndexChanged += (_, _) => OkButton.Enabled = _projects.SelectedItem != null;
            OkButton.Click += async (_, _) => await DownloadSelectedAsync();
        }

        public static OpenVaultProjectDialog Create(int appId, AutoCADVersion version) => new OpenVaultProjectDialog(appId, version);

        private async Task LoadProjectsAsync()
        {
            var lines = await RunAsync("Loading Vault projects...", async () =>
            {
                await EnsureConsoleStartedAsync();
                return await CloudCliConsole.GetVaultProjects(AppId);
            });
            if (lines == null)
                return;

            string server = string.Empty, database = string.Empty;
            foreach (var line in lines)
            {
                var parts = line.Split(new[] { "||" }, StringSplitOptions.None);
                if (parts.Length == 2 && parts[0] == "SERVER")
                    server = parts[1];
                else if (parts.Length == 2 && parts[0] == "DATABASE")
                    database = parts[1];
                else if (parts.Length == 2 && parts[0] == "ENFORCED_WORKING_FOLDER")
                    _enforcedWorkingFolder = parts[1];
                else if (parts.Length == 4)
                    _projects.Items.Add(new VaultProjectItem { ProjectName = parts[0], ProjectDescription = parts[1], LastModified = parts[2], VaultFolderPath = parts[3] });
            }
            _server.Text = $"{server} / {database}";
        }

        private async Task DownloadSelectedAsync()
        {
            if (_projects.SelectedItem is not VaultProjectItem project)
                return;
            var relative = project.VaultFolderPath.TrimStart('$', '/', '\\').Replace('/', Path.DirectorySeparatorChar);
            var workspace = Path.Combine(string.IsNullOrEmpty(_enforcedWorkingFolder)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Vault Projects")
                : _enforcedWorkingFolder, relative);
            var projectFile = await RunAsync(PlantToolsResources.PlantCloud_DownloaingPlantProject,
                () => CloudCliConsole.DownloadVaultProject(AppId, project.ProjectName, workspace, project.VaultFolderPath));
            if (projectFile == null)
                return;
            ResultingProjectFilePath = projectFile;
            DialogResult = DialogResult.OK;
        }
    }
}
