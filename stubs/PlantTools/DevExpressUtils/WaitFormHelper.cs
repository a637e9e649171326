// Stand-in for the maker's shared wait-form helper (FenroNor.DevExpressUtils.WaitFormHelper): a small
// modeless window with a caption and a running bar, centred over its owner, until it is closed.
namespace FenroNor.DevExpressUtils
{
    public static class WaitFormHelper
    {
        private static Form? _waitForm;

        public static void ShowWaitForm(Form owner, string caption)
        {
            CloseWaitForm();
            var form = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedToolWindow,
                ControlBox = false,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.Manual,
                Text = caption,
                ClientSize = new Size(320, 70)
            };
            form.Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Bottom, Height = 18 });
            form.Controls.Add(new Label { Text = caption, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            var area = owner != null && owner.Visible ? owner.Bounds : Screen.PrimaryScreen.WorkingArea;
            form.Location = new Point(area.Left + (area.Width - form.Width) / 2, area.Top + (area.Height - form.Height) / 2);
            _waitForm = form;
            if (owner != null && owner.Visible) form.Show(owner); else form.Show();
            form.Update();
        }

        public static void CloseWaitForm()
        {
            var form = _waitForm;
            _waitForm = null;
            if (form == null) return;
            if (form.InvokeRequired) form.BeginInvoke(new Action(form.Dispose));
            else form.Dispose();
        }
    }
}
