// Stand-in for the maker's project setup module (FenroNor.PlantProjectSetup.PlantProjectSetup), another
// module of the suite: a plain dialog for the suite's shared user preferences (language and skin).
using DevExpress.LookAndFeel;
using FenroNor.PlantToolResources.Resources;
using FenroNor.PlantToolsCommon;

namespace FenroNor.PlantProjectSetup.PlantProjectSetup
{
    public class PlantProjectSetup : Form
    {
        private static readonly string[] Languages = { "en-US", "de-DE", "fr-FR" };
        private static readonly string[] Skins = { "DevExpress Style", "The Bezier", "Basic", "Office 2019 Black" };

        private readonly ComboBox _language = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
        private readonly ComboBox _skin = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };

        public PlantProjectSetup(ModuleKey moduleKey, Icon icon)
        {
            Text = $"{PlantToolsResources.PlantProjectSetup_Text} ({moduleKey})";
            Icon = icon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            _language.Items.AddRange(Languages);
            _language.SelectedItem = Languages.Contains(LanguageManager.Instance.Language) ? LanguageManager.Instance.Language : Languages[0];
            var skin = SkinStyleManager.Instance.PreferedSkin;
            _skin.Items.AddRange(Skins);
            if (!string.IsNullOrEmpty(skin) && !Skins.Contains(skin)) _skin.Items.Add(skin);
            _skin.SelectedItem = string.IsNullOrEmpty(skin) ? UserLookAndFeel.Default.SkinName : skin;

            var ok = new Button { Text = PlantToolsResources.OK, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = PlantToolsResources.Cancel, DialogResult = DialogResult.Cancel };
            ok.Click += (_, _) => Apply();
            AcceptButton = ok;
            CancelButton = cancel;

            var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Dock = DockStyle.Fill };
            layout.Controls.Add(new Label { Text = "Language", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            layout.Controls.Add(_language, 1, 0);
            layout.Controls.Add(new Label { Text = "Skin", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            layout.Controls.Add(_skin, 1, 1);
            var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            layout.Controls.Add(buttons, 0, 2);
            layout.SetColumnSpan(buttons, 2);
            Controls.Add(layout);
        }

        /// <summary>Stores the choices; a new skin applies at the next start, a new language at once.</summary>
        private void Apply()
        {
            SkinStyleManager.Instance.PreferedSkin = (string)_skin.SelectedItem;
            var language = (string)_language.SelectedItem;
            if (language == LanguageManager.Instance.Language) return;
            LanguageManager.Instance.Language = language;
            LanguageManager.Instance.UpdateLanguage(refreshForms: true);
        }
    }
}
