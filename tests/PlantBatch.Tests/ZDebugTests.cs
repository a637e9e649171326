using Xunit;
using Xunit.Abstractions;
namespace PlantBatch.Tests
{
    public class ZDebugTests
    {
        private readonly ITestOutputHelper _out;
        public ZDebugTests(ITestOutputHelper o) => _out = o;
        private void Probe(string tag)
        {
            var shown = false;
            Ui.WhenOpen(f => f.Text == "probe", f => { shown = true; f.Close(); });
            var sw = System.Diagnostics.Stopwatch.StartNew();
            using var d = new Form { Text = "probe" };
            var r = d.ShowDialog();
            Console.Error.WriteLine($"{tag}: result={r} shown={shown} ms={sw.ElapsedMilliseconds} openforms={Application.OpenForms.Count}");
        }
        [Fact]
        public void Debug()
        {
            Probe("before");
            var form = new MainForm();
            form.Load += (_, _) => { form.Visible = false; form.ShowInTaskbar = false; form.WindowState = FormWindowState.Minimized; };
            form.Show();
            Probe("after show");
            form.Close();
            Probe("after close");
            Probe("again");
        }
    }
}
