// Stand-in for DevExpress.XtraEditors.XtraForm (DevExpress WinForms): a plain Form carrying its skin setting.
using DevExpress.LookAndFeel;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
        private bool _loadRaised;

        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel(UserLookAndFeel.Default);

        /// <summary>Load is raised once per form, as on Windows; Mono raises it again when the handle is recreated during Load.</summary>
        protected override void OnLoad(EventArgs e)
        {
            if (_loadRaised) return;
            _loadRaised = true;
            base.OnLoad(e);
        }

        /// <summary>Keeps the form on its screen, as Windows does when it centres a form on a smaller owner.</summary>
        protected override void OnShown(EventArgs e)
        {
            var area = Screen.FromControl(this).WorkingArea;
            Location = new Point(Math.Max(area.X, Math.Min(Left, area.Right - Width)), Math.Max(area.Y, Math.Min(Top, area.Bottom - Height)));
            base.OnShown(e);
        }

        /// <summary>
        /// Scales the form and, as Windows does, the absolute row heights and column widths of its table layouts,
        /// which Mono leaves at their designed sizes.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            if (Type.GetType("Mono.Runtime") == null) return;
            foreach (var table in Descendants(this).OfType<TableLayoutPanel>())
            {
                foreach (ColumnStyle column in table.ColumnStyles)
                    if (column.SizeType == SizeType.Absolute) column.Width *= factor.Width;
                foreach (RowStyle row in table.RowStyles)
                    if (row.SizeType == SizeType.Absolute) row.Height *= factor.Height;
            }
        }

        static IEnumerable<Control> Descendants(Control root) =>
            root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
    }
}
