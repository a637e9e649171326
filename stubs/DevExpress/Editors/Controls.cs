// Stand-in for the plain DevExpress.XtraEditors controls (DevExpress WinForms): LabelControl, GroupControl,
// PanelControl, SimpleButton and ListBoxControl, each the matching Windows Forms control.
using System.ComponentModel;
using System.Reflection;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
            Appearance = new AppearanceObject(f => Font = f);
        }

        public AppearanceObject Appearance { get; }
    }

    /// <summary>A group box with its caption.</summary>
    public class GroupControl : GroupBox, ISupportInitialize
    {
        /// <summary>When auto-sized: the caption and padding around the tallest docked child's preferred height.</summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            if (!AutoSize || Controls.Count == 0) return base.GetPreferredSize(proposedSize);
            var content = Controls.Cast<Control>().Max(c => c.PreferredSize.Height + c.Margin.Vertical);
            return new Size(Width, Math.Max(MinimumSize.Height, Height - DisplayRectangle.Height + content));
        }

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        BorderStyles borderStyle = BorderStyles.Default;

        public PanelControl()
        {
            base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        }

        public new BorderStyles BorderStyle
        {
            get => borderStyle;
            set
            {
                borderStyle = value;
                base.BorderStyle = value switch
                {
                    BorderStyles.NoBorder => System.Windows.Forms.BorderStyle.None,
                    BorderStyles.Style3D => System.Windows.Forms.BorderStyle.Fixed3D,
                    _ => System.Windows.Forms.BorderStyle.FixedSingle
                };
            }
        }

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class SimpleButton : Button
    {
        static readonly FieldInfo? MonoFormResult = typeof(Form).GetField("dialog_result", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// As on Windows, a dialog button sets its form's result before the Click handlers run and the dialog
        /// closes only after them, so a handler may clear the result to keep it open. Mono would raise the
        /// closing events first, so there the result is stored without them and applied after the handlers.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            var form = FindForm();
            var result = DialogResult;
            if (result == DialogResult.None || form == null || !form.Modal || MonoFormResult == null)
            {
                base.OnClick(e);
                return;
            }
            MonoFormResult.SetValue(form, result);
            DialogResult = DialogResult.None;
            try { base.OnClick(e); }
            finally { DialogResult = result; }
            var after = form.DialogResult;
            if (after == DialogResult.None || form.IsDisposed) return;
            MonoFormResult.SetValue(form, DialogResult.None);
            form.DialogResult = after;
        }
    }

    /// <summary>A list box of items with selection, double-click and drag and drop.</summary>
    public class ListBoxControl : ListBox, ISupportInitialize
    {
        public ListBoxControl()
        {
            IntegralHeight = false;
        }

        public void BeginInit() { }

        public void EndInit() { }
    }
}
