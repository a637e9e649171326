// Stand-in for the maker's "open collaboration project" dialog (FenroNor.PlantToolsCommon.Cloud): the
// user picks an ACC hub, an ACC project in it and a Plant project in that, as the cloud console lists them.
using System.Threading.Tasks;
using FenroNor.PlantToolResources.Resources;

namespace FenroNor.PlantToolsCommon.Cloud
{
    public sealed class OpenCollaborationProjectDialog : Form
    {
        private readonly int _appId;
        private readonly AutoCADVersion _version;
        private readonly ComboBox _hubs = NewCombo();
        private readonly ComboBox _accProjects = NewCombo();
        private readonly ComboBox _docProjects = NewCombo();
        private readonly Button _ok = new Button { Text = PlantToolsResources.OK, DialogResult = DialogResult.OK, Enabled = false, AutoSize = true };

        /// <summary>Raised with the operation's text before each cloud console call, and after it.</summary>
        public event EventHandler<string>? OperationStarted;
        public event EventHandler<string>? OperationCompleted;

        public string? A360HubName { get; private set; }
        public string? A360ProjectName { get; private set; }
        public string? DocProjectName { get; private set; }

        private OpenCollaborationProjectDialog(int appId, AutoCADVersion version)
        {
            _appId = appId;
            _version = version;
            Text = PlantToolsResources.PPM_OpenCollaborationProject.TrimEnd('.');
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
            var layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill };
            AddRow(layout, "Hub:", _hubs);
            AddRow(layout, "ACC project:", _accProjects);
            AddRow(layout, "Plant project:", _docProjects);
            layout.Controls.Add(buttons);
            layout.SetColumnSpan(buttons, 2);
            Controls.Add(layout);
            AcceptButton = _ok;
            CancelButton = cancel;

            Shown += async (_, _) => await LoadListAsync(_hubs, "Loading hubs...", async () =>
            {
                if (!CloudCliConsole.IsReady(_appId))
                    await CloudCliConsole.Start(_appId, _version);
                return await CloudCliConsole.GetA360Hubs(_appId);
            });
            _hubs.SelectedIndexChanged += async (_, _) =>
            {
                _accProjects.Items.Clear();
                _docProjects.Items.Clear();
                UpdateOk();
                if (_hubs.SelectedItem is string hub)
                    await LoadListAsync(_accProjects, "Loading ACC projects...", () => CloudCliConsole.GetA360Projects(_appId, hub));
            };
            _accProjects.SelectedIndexChanged += async (_, _) =>
            {
                _docProjects.Items.Clear();
                UpdateOk();
                if (_hubs.SelectedItem is string hub && _accProjects.SelectedItem is string accProject)
                    await LoadListAsync(_docProjects, "Loading Plant projects...", () => CloudCliConsole.GetDocProjects(_appId, hub, accProject));
            };
            _docProjects.SelectedIndexChanged += (_, _) => UpdateOk();
            _ok.Click += (_, _) =>
            {
                A360HubName = _hubs.SelectedItem as string;
                A360ProjectName = _accProjects.SelectedItem as string;
                DocProjectName = _docProjects.SelectedItem as string;
            };
        }

        public static OpenCollaborationProjectDialog Create(int appId, AutoCADVersion version) => new OpenCollaborationProjectDialog(appId, version);

        private static ComboBox NewCombo() => new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300 };

        private static void AddRow(TableLayoutPanel layout, string caption, Control control)
        {
            layout.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            layout.Controls.Add(control);
        }

        private void UpdateOk() => _ok.Enabled = _docProjects.SelectedItem != null;

        /// <summary>Fills the list from one console call, unless the hub or ACC project changed while it ran.</summary>
        private async Task LoadListAsync(ComboBox list, string operation, Func<Task<string[]>> call)
        {
            var selection = (_hubs.SelectedItem, _accProjects.SelectedItem);
            string[] names;
            OperationStarted?.Invoke(this, operation);
            try
            {
                names = await call();
            }
            catch (Exception ex)
            {
                OperationCompleted?.Invoke(this, operation);
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            OperationCompleted?.Invoke(this, operation);
            if (selection.Equals((_hubs.SelectedItem, _accProjects.SelectedItem)))
                list.Items.AddRange(names.Cast<object>().ToArray());
        }
    }
}
