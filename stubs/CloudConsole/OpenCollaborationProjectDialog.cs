// Stand-in for the maker's "open collaboration project" dialog (FenroNor.PlantToolsCommon.Cloud): the
// user picks an ACC hub, an ACC project in it and a Plant project in that, as the cloud console lists them.
using System.Threading.Tasks;
using FenroNor.PlantToolResources.Resources;

namespace FenroNor.PlantToolsCommon.Cloud
{
    public sealed class OpenCollaborationProjectDialog : CloudProjectDialog
    {
        private readonly ComboBox _hubs = NewCombo();
        private readonly ComboBox _accProjects = NewCombo();
        private readonly ComboBox _docProjects = NewCombo();

        public string? A360HubName { get; private set; }
        public string? A360ProjectName { get; private set; }
        public string? DocProjectName { get; private set; }

        private OpenCollaborationProjectDialog(int appId, AutoCADVersion version)
            : base(appId, version, PlantToolsResources.PPM_OpenCollaborationProject)
        {
            OkButton.DialogResult = DialogResult.OK;
            var rows = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill };
            AddRow(rows, "Hub:", _hubs);
            AddRow(rows, "ACC project:", _accProjects);
            AddRow(rows, "Plant project:", _docProjects);
            SetContent(rows);

            Shown += async (_, _) => await LoadListAsync(_hubs, "Loading hubs...", async () =>
            {
                await EnsureConsoleStartedAsync();
                return await CloudCliConsole.GetA360Hubs(AppId);
            });
            _hubs.SelectedIndexChanged += async (_, _) =>
            {
                _accProjects.Items.Clear();
                _docProjects.Items.Clear();
                UpdateOk();
                if (_hubs.SelectedItem is string hub)
                    await LoadListAsync(_accProjects, "Loading ACC projects...", () => CloudCliConsole.GetA360Projects(AppId, hub));
            };
            _accProjects.SelectedIndexChanged += async (_, _) =>
            {
                _docProjects.Items.Clear();
                UpdateOk();
                if (_hubs.SelectedItem is string hub && _accProjects.SelectedItem is string accProject)
                    await LoadListAsync(_docProjects, "Loading Plant projects...", () => CloudCliConsole.GetDocProjects(AppId, hub, accProject));
            };
            _docProjects.SelectedIndexChanged += (_, _) => UpdateOk();
            OkButton.Click += (_, _) =>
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

        private void UpdateOk() => OkButton.Enabled = _docProjects.SelectedItem != null;

        /// <summary>Fills the list from one console call, unless the hub or ACC project changed while it ran.</summary>
        private async Task LoadListAsync(ComboBox list, string operation, Func<Task<string[]>> call)
        {
            var selection = (_hubs.SelectedItem, _accProjects.SelectedItem);
            var names = await RunAsync(operation, call);
            if (names != null && selection.Equals((_hubs.SelectedItem, _accProjects.SelectedItem)))
                list.Items.AddRange(names.Cast<object>().ToArray());
        }
    }
}
