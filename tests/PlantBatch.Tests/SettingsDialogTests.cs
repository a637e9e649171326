/*
 * Opens the settings dialog from the main form's menu, changes the version, the download scope and
 * the completion-dialog option, and presses OK. It checks that each radio group keeps exactly one
 * tick, that the title shows the new version, and that the settings file and storage hold the
 * choices a fresh SettingsForm shows again. The fields capture the static settings when the
 * instance is built, and Dispose writes them back and saves.
 */
using DevExpress.XtraEditors;
using FenroNor.PlantToolResources.Resources;
using FenroNor.PlantToolsCommon;
using FenroNor.PlantToolsCommon.Cloud;
using PlantBatch.Models;
using PlantBatch.Services;
using Xunit;

namespace PlantBatch.Tests
{
    /// <summary>J14 (settings dialog from File > Settings).</summary>
    public class SettingsDialogTests : IDisposable
    {
        private readonly AutoCADVersion _savedVersion = PlantBatchSettings.AutoCADVersion;
        private readonly PtDownloadScope _savedScope = PlantBatchSettings.DownloadScope;
        private readonly ConfigurationsFileKept _kept = new();
        private readonly bool _savedNoCompletionDialog = BatchConfigurationStorage.NoCompletionDialog;

        public void Dispose()
        {
            PlantBatchSettings.AutoCADVersion = _savedVersion;
            PlantBatchSettings.DownloadScope = _savedScope;
            PlantBatchSettings.Save();
            BatchConfigurationStorage.NoCompletionDialog = _savedNoCompletionDialog;
            _kept.Dispose();
        }

        [Fact]
        public void J14_Settings_RadioGroupsAreExclusive_OkSavesWhatReopens_AndTheTitleFollows()
        {
            // Values differ from the saved ones, so a pass cannot come from settings already in
            // place.
            var version = _savedVersion == AutoCADVersion.v2024 ? AutoCADVersion.v2023 : AutoCADVersion.v2024;
            var scope = _savedScope == PtDownloadScope.ZipOnly ? PtDownloadScope.All : PtDownloadScope.ZipOnly;
            // Button names are built from the enum's integer value, as _v<number>RadioBtn.
            var versionButton = "_v" + (int)version + "RadioBtn";
            var scopeButton = scope == PtDownloadScope.ZipOnly ? "_rbDlZip" : "_rbDlAll";
            var checkedPerGroup = new int[0];
            using var form = new MainForm();
            form.Show();
            Exception? error = null;
            // An exception inside the lambda is kept and the dialog disposed, so the failure
            // surfaces at Assert.Null(error) instead of leaving the dialog open.
            using var act = Ui.WhenOpen(f => f is SettingsForm, f =>
            {
                try
                {
                    Click(Edit(f, versionButton));
                    Click(Edit(f, scopeButton));
                    Edit(f, "_chkNoCompletionDialog").Checked = !_savedNoCompletionDialog;
                    // Counts ticked CheckEdits in radio groups 1 and 2 while the dialog is still
                    // open; exactly one in each is expected.
                    checkedPerGroup = new[] { 1, 2 }.Select(g => Ui.All(f).OfType<CheckEdit>().Count(c => c.Properties.RadioGroupIndex == g && c.Checked)).ToArray();
                    Ui.Press(f, "OK");
                }
                catch (Exception ex) { error = ex; f.Dispose(); }
            });

            MenuItem(form, PlantToolsResources.SettingsText).PerformClick();

            Assert.Null(error);
            Assert.Equal(new[] { 1, 1 }, checkedPerGroup);
            Assert.Contains(AutoCADVersionHelper.GetAutoCADVersionDisplayName(version), form.Text);
            // Reloading first makes the check read the stored value rather than only the one set
            // in memory.
            BatchConfigurationStorage.LoadConfigurations();
            Assert.Equal(!_savedNoCompletionDialog, BatchConfigurationStorage.NoCompletionDialog);
            var settingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FenroNor", "PlantTools", "General", "PT.PlantBatchSettings.xml");
            Assert.Contains(version.ToString(), File.ReadAllText(settingsFile));
            using var reopened = new SettingsForm();
            Assert.True(Edit(reopened, versionButton).Checked);
            Assert.True(Edit(reopened, scopeButton).Checked);
            Assert.Equal(!_savedNoCompletionDialog, Edit(reopened, "_chkNoCompletionDialog").Checked);
        }

        /// <summary>
        /// First, not Single: takes the first control with that name at any depth.
        /// </summary>
        private static CheckEdit Edit(Control root, string name) => (CheckEdit)Ui.All(root).First(c => c.Name == name);

        /// <summary>Clicks the radio button inside the editor, as the mouse does.</summary>
        private static void Click(CheckEdit edit) => Ui.All(edit).OfType<RadioButton>().Single().PerformClick();

        /// <summary>
        /// Looks one level down, in each top-level menu's drop-down, for the item whose text
        /// without '&amp;' matches.
        /// </summary>
        private static ToolStripMenuItem MenuItem(Form form, string text) =>
            Ui.All(form).OfType<MenuStrip>().SelectMany(m => m.Items.OfType<ToolStripMenuItem>())
                .SelectMany(i => i.DropDownItems.OfType<ToolStripMenuItem>()).First(i => i.Text.Replace("&", "") == text);
    }
}
