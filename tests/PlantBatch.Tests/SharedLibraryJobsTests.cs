/*
 * Drives menu items, a raw key message and the program's own entry point to check the
 * project-setup dialog, help opening, the skin and language applied at start-up, and relocalizing
 * after a language change. It also checks the values the unsaved-data questions return. Most facts
 * answer their dialogs in lambdas passed to Ui.WhenOpen. J19 saves the skin, language and cultures
 * first and restores them in finally, because running the entry point changes process-wide state.
 */
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using DevExpress.LookAndFeel;
using FenroNor.PlantToolResources.Resources;
using FenroNor.PlantToolsCommon;
using PlantBatch.Services;
using Xunit;

namespace PlantBatch.Tests
{
    /// <summary>J15 (Plant Project Setup), J16 (help) and J19 (skin and language), and the rules they rest on.</summary>
    public class SharedLibraryJobsTests
    {
        private static ToolStripMenuItem MenuItem(Form form, string text)
        {
            // Yields menu items at every depth, each before its submenu; Last takes the last match
            // in that order when a text appears more than once.
            IEnumerable<ToolStripMenuItem> Items(ToolStripItemCollection items) =>
                items.OfType<ToolStripMenuItem>().SelectMany(i => new[] { i }.Concat(Items(i.DropDownItems)));
            return Ui.All(form).OfType<MenuStrip>().SelectMany(m => Items(m.Items)).Last(i => i.Text.Replace("&", "") == text);
        }

        [Fact]
        public void J15_FilePlantProjectSetupOpensItsDialog()
        {
            using var form = new MainForm();
            form.Show();
            string? title = null;
            // The lambda records the dialog's title and presses Cancel.
            using var setup = Ui.WhenOpen(f => f != form, f => { title = f.Text; Ui.Press(f, PlantToolsResources.Cancel); });

            MenuItem(form, PlantToolsResources.PlantProjectSetup_Text).PerformClick();

            Assert.StartsWith(PlantToolsResources.PlantProjectSetup_Text, title);
        }

        [Fact]
        public void J16_HelpMenuF1AndHelpButtonOpenTheHelpSource()
        {
            using var form = new MainForm();
            form.Show();

            MenuItem(form, PlantToolsResources.HelpText).PerformClick();
            // A raw WM_KEYDOWN for F1 goes through PreProcessMessage, the path a real key takes
            // before the focused control sees it.
            var f1 = Message.Create(form.Handle, 0x100 /* WM_KEYDOWN */, (IntPtr)Keys.F1, IntPtr.Zero);
            form.PreProcessMessage(ref f1);
            Ui.Press(form, "?");

            var source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PlantToolsResources.ID_MENU_PlantBatchExe_HelpSource);
            // The menu, F1 and the ? button must each open a visible window titled with the help
            // source path, three in all.
            Assert.True(Ui.Pump(() => Application.OpenForms.Cast<Form>().Count(f => f.Visible && f.Text == source) == 3));
        }

        [Fact]
        public void J19_PreferredSkinAndLanguageAppliedAtStartAndALanguageChangeRelocalizes()
        {
            // Captures the global skin, language, UI culture and default skin so finally can
            // restore them.
            var (skin, language, culture, defaultSkin) = (SkinStyleManager.Instance.PreferedSkin, LanguageManager.Instance.Language,
                Thread.CurrentThread.CurrentUICulture, UserLookAndFeel.Default.SkinName);
            SkinStyleManager.Instance.PreferedSkin = "Office 2019 Black";
            LanguageManager.Instance.Language = "de-DE";
            string? startSkin = null, startLanguage = null, title = null, relocalizedTitle = null, newLanguage = null;
            try
            {
                // Runs inside the program's own main form. It captures the start skin, culture and
                // title, switches the language to fr-FR through Plant Project Setup, and closes
                // the form so the entry point returns.
                using var main = Ui.WhenOpen(f => f is MainForm, f =>
                {
                    startSkin = ((MainForm)f).LookAndFeel.SkinName;
                    startLanguage = Thread.CurrentThread.CurrentUICulture.Name;
                    title = f.Text;
                    // Overwritten so that getting the real title back can only come from
                    // relocalizing.
                    f.Text = "not localized";
                    using var setup = Ui.WhenOpen(d => d != f, d =>
                    {
                        Ui.All(d).OfType<ComboBox>().First(c => c.Items.Contains("fr-FR")).SelectedItem = "fr-FR";
                        Ui.Press(d, PlantToolsResources.OK);
                    });
                    MenuItem(f, PlantToolsResources.PlantProjectSetup_Text).PerformClick();
                    relocalizedTitle = f.Text;
                    newLanguage = Thread.CurrentThread.CurrentUICulture.Name;
                    f.Close();
                });

                // Calls the program's Main in this process with no arguments; it returns once the
                // lambda closes the main form.
                typeof(MainForm).Assembly.EntryPoint!.Invoke(null, new object[] { Array.Empty<string>() });
            }
            finally
            {
                SkinStyleManager.Instance.PreferedSkin = skin;
                LanguageManager.Instance.Language = language;
                // Both the thread culture and the default for new threads are restored.
                Thread.CurrentThread.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
                UserLookAndFeel.Default.SetSkinStyle(defaultSkin);
            }

            Assert.Equal("Office 2019 Black", startSkin);
            Assert.Equal("de-DE", startLanguage);
            Assert.Equal("fr-FR", newLanguage);
            Assert.Equal(title, relocalizedTitle);
        }

        /// <summary>The callers decide from the button pressed; a closed question without Cancel means No.</summary>
        [Theory]
        [InlineData(false, "Yes", DialogResult.Yes)]
        [InlineData(false, "No", DialogResult.No)]
        [InlineData(false, null, DialogResult.No)]
        [InlineData(true, "Cancel", DialogResult.Cancel)]
        [InlineData(true, "No", DialogResult.No)]
        public void UnsavedDataQuestionsReturnTheButtonPressed(bool withCancel, string? button, DialogResult expected)
        {
            string? text = null;
            using var answer = Ui.WhenOpen(_ => true, f =>
            {
                text = string.Join("\n", Ui.All(f).Select(c => c.Text));
                // A null button closes the box without pressing any button, which the yes/no
                // question must report as No.
                if (button == null) f.Close(); else Ui.Press(f, button);
            });

            var result = withCancel ? AppDialogs.ShowUnsavedDataYNCQuestion() : AppDialogs.ShowUnsavedDataYNQuestion();

            Assert.Equal(expected, result);
            Assert.Contains(PlantToolsResources.Msg_UnsavedData_Content0, text);
        }
    }
}
