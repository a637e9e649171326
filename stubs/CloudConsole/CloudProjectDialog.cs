// Stand-in for what the maker's cloud project dialogs (FenroNor.PlantToolsCommon.Cloud) share: the frame
// with OK and Cancel, the cloud console started on first use, and each console call run between the
// operation events, a failure being shown to the user.
using System.Threading.Tasks;
using FenroNor.PlantToolResources.Resources;

namespace FenroNor.PlantToolsCommon.Cloud
{
    public abstract class CloudProjectDialog : Form
    {
        protected readonly int AppId;
        private readonly AutoCADVersion _version;
        protected readonly Button OkButton = new Button { Text = PlantToolsResources.OK, Enabled = false, AutoSize = true };

        /// <summary>Raised with the operation's text before each cloud console call, and after it.</summary>
        public event EventHandler<string>? OperationStarted;
        public event EventHandler<string>? OperationCompleted;

        protected CloudProjectDialog(int appId, AutoCADVersion version, string title)
        {
            AppId = appId;
            _version = version;
            Text = title.TrimEnd('.');
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(8);
            if (CloudCliConsole.CLIFileWatcherIcon != null)
                Icon = CloudCliConsole.CLIFileWatcherIcon;
        }

        /// <summary>Lays out the dialog's own controls above the OK and Cancel buttons.</summary>
        protected void SetContent(Control content)
        {
            var cancel = new Button { Text = PlantToolsResources.Cancel, DialogResult = DialogResult.Cancel, AutoSize = true };
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { cancel, OkButton });
            var layout = new TableLayoutPanel { ColumnCount = 1, AutoSize = true, Dock = DockStyle.Fill };
            layout.Controls.AddRange(new[] { content, buttons });
            Controls.Add(layout);
            AcceptButton = OkButton;
            CancelButton = cancel;
        }

        /// <summary>Starts the cloud console for this application unless it already runs.</summary>
        protected async Task EnsureConsoleStartedAsync()
        {
            if (!CloudCliConsole.IsReady(AppId))
                await CloudCliConsole.Start(AppId, _version);
        }

        /// <summary>Runs one console call between the operation events; a failure is shown and gives null.</summary>
        protected async Task<T?> RunAsync<T>(string operation, Func<Task<T>> call) where T : class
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
