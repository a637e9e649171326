// Stand-in for DevExpress.XtraEditors.CheckEdit (DevExpress WinForms): a CheckBox, or a RadioButton when
// Properties.CheckBoxOptions.Style is Radio; radio editors of one parent with the same RadioGroupIndex are exclusive.
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class CheckEdit : BaseEdit
    {
        ButtonBase box = null!;
        bool isChecked;

        public event EventHandler? CheckedChanged;

        public CheckEdit()
        {
            Properties = new RepositoryItemCheckEdit();
            Properties.Changed += (_, _) => UpdateBox();
            Properties.ApplyFont = f => box.Font = f;
            Size = new Size(75, 20);
            UpdateBox();
        }

        public RepositoryItemCheckEdit Properties { get; }

        bool IsRadio => Properties.CheckBoxOptions.Style == CheckBoxStyle.Radio;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                SetBoxChecked(value);
                if (value && IsRadio && Properties.RadioGroupIndex >= 0 && Parent != null)
                {
                    foreach (var other in Parent.Controls.OfType<CheckEdit>())
                        if (other != this && other.IsRadio && other.Properties.RadioGroupIndex == Properties.RadioGroupIndex)
                            other.Checked = false;
                }
                CheckedChanged?.Invoke(this, EventArgs.Empty);
                OnEditValueChanged();
            }
        }

        /// <summary>
        /// EditValue here is always the bool state, and other values are turned into one with
        /// Convert.ToBoolean, while DevExpress maps EditValue through Properties.ValueChecked and
        /// ValueUnchecked and can also hold a grayed state.
        /// </summary>
        public override object? EditValue
        {
            get => isChecked;
            set => Checked = value is bool b ? b : value != null && Convert.ToBoolean(value);
        }

        /// <summary>Makes the inner box match the style, caption and state.</summary>
        void UpdateBox()
        {
            var wanted = IsRadio ? typeof(RadioButton) : typeof(CheckBox);
            if (box == null || box.GetType() != wanted)
            {
                var old = box;
                box = IsRadio ? new RadioButton { AutoCheck = false } : new CheckBox { AutoCheck = false };
                box.Dock = DockStyle.Fill;
                box.UseMnemonic = false;
                box.TabStop = TabStop;
                if (old != null) box.Font = old.Font;
                box.Click += (_, _) => Checked = IsRadio || !Checked;
                if (box is RadioButton radio) radio.CheckedChanged += (_, _) => Checked = radio.Checked;
                else ((CheckBox)box).CheckedChanged += (_, _) => Checked = ((CheckBox)box).Checked;
                ForwardEvents(box);
                Controls.Add(box);
                if (old != null)
                {
                    Controls.Remove(old);
                    old.Dispose();
                }
            }
            box.Text = Properties.Caption;
            SetBoxChecked(isChecked);
        }

        protected override void OnTabStopChanged(EventArgs e)
        {
            base.OnTabStopChanged(e);
            box.TabStop = TabStop;
        }

        void SetBoxChecked(bool value)
        {
            if (box is RadioButton radio) radio.Checked = value;
            else ((CheckBox)box).Checked = value;
        }
    }
}
