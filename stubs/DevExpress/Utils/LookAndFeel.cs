// Stand-in for DevExpress.LookAndFeel and DevExpress.Skins (DevExpress WinForms): skin names kept as plain settings.
namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        readonly UserLookAndFeel? parent;
        string? skinName;

        public UserLookAndFeel() { }

        public UserLookAndFeel(UserLookAndFeel parent) { this.parent = parent; }

        public static UserLookAndFeel Default { get; } = new UserLookAndFeel { skinName = "DevExpress Style" };

        /// <summary>The form's own skin, or the default one while none is set.</summary>
        public string SkinName
        {
            get => skinName ?? parent?.SkinName ?? string.Empty;
            set => skinName = value;
        }

        public void SetSkinStyle(string skinName) => SkinName = skinName;

        public void SetSkinStyle(SkinStyle skinStyle) => SkinName = skinStyle.ToString();
    }

    public class SkinStyle
    {
        readonly string name;

        public SkinStyle(string name) { this.name = name; }

        public static SkinStyle DevExpress { get; } = new SkinStyle("DevExpress Style");

        public override string ToString() => name;
    }
}

namespace DevExpress.Skins
{
    public static class SkinManager
    {
        public static bool FormSkinsEnabled { get; private set; }

        public static bool MdiFormSkinsEnabled { get; private set; }

        /// <summary>
        /// Only records the call in this stub; in DevExpress it makes forms draw skinned title bars
        /// and borders.
        /// </summary>
        public static void EnableFormSkins() => FormSkinsEnabled = true;

        public static void EnableMdiFormSkins() => MdiFormSkinsEnabled = true;
    }
}
