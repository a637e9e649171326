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

    public sealed class OpenVaultProjectDialog : Form
    {
        private readonly int _appId;
        private readonly AutoCADVersion _version;
        private readonly ListBox _projects = new ListBox { Width = 480, Height = 200 };
        private readonly Label _server = new Label { AutoSize = true };
        private readonly Button _ok = new Button { Text = PlantToolsResources.OK, Enabled = false, AutoSize = true };
        private string _enforcedWorkingFolder = string.Empty;

        /// <summary>Raised with the operation's text before each cloud console call, and after it.</summary>
        public event EventHandler<string>? OperationStarted;
        public event EventHandler<string>? OperationCompleted;

        /// <summary>The downloaded project's .xml file once the dialog closed with OK.</summary>
        public string? ResultingProjectFilePath { get; private set; }

        private OpenVaultProjectDialog(int appId, AutoCADVersion version)
        {
            _appId = appId;
            _version = version;
            Text = PlantToolsResources.PPM_OpenVaultProject.TrimEnd('.');
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(8);
            if (CloudCliConsole.CLIFileWatcherIcon != null)
                Icon = CloudCliConsole.CLIFileWatcherIcon;

            var cancel = new Button { Text = PlantToolsResources.Cancel, DialogResult = DialogResult.Cancel, AutoSize = true };
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { cancel, _ok });
            var layout = new TableLayoutPanel { ColumnCount = 1, AutoSize = true, Dock = DockStyle.Fill };
            layout.Controls.AddRange(new Control[] { _server, _projects, buttons });
            Controls.Add(layout);
            AcceptButton = _ok;
            CancelButton = cancel;

            Shown += async (_, _) => await LoadProjectsAsync();
            _projects.SelectedIndexChanged += (_, _) => _ok.Enabled = _projects.SelectedItem != null;
            _ok.Click += async (_, _) => await DownloadSelectedAsync();
        }

        public static OpenVaultProjectDialog Create(int appId, AutoCADVersion version) => new OpenVaultProjectDialog(appId, version);

        private async Task LoadProjectsAsync()
        {
            var lines = await RunAsync("Loading Vault projects...", async () =>
            {
                if (!CloudCliConsole.IsReady(_appId))
                    await CloudCliConsole.Start(_appId, _version);
                return await CloudCliConsole.GetVaultProjects(_appId);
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
                () => CloudCliConsole.DownloadVaultProject(_appId, project.ProjectName, workspace, project.VaultFolderPath));
            if (projectFile == null)
                return;
            ResultingProjectFilePath = projectFile;
            DialogResult = DialogResult.OK;
        }

        /// <summary>Runs one console call between the operation events; a failure is shown and gives null.</summary>
        private async Task<T?> RunAsync<T>(string operation, Func<Task<T>> call) where T : class
        {
            T result;
            OperationStarted?.Invoke(this, operation);
            try
            {
                result = await call();
            }
            catch (Exception ex)
            {
                OperationCompleted?.Invoke(this, operation);
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            OperationCompleted?.Invoke(this, operation);
            return result;
        }
    }
}
