using System.Reflection;
using Xunit.Sdk;

[assembly: PlantBatch.Tests.CloseWindowsAfterTest]

namespace PlantBatch.Tests
{
    /// <summary>
    /// After every test, stops its pending answers and closes the windows it left open, so that no
    /// test acts on another's windows.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class CloseWindowsAfterTestAttribute : BeforeAfterTestAttribute
    {
        public override void After(MethodInfo methodUnderTest)
        {
            foreach (var timer in Ui.Pending) timer.Stop();
            Ui.Pending.Clear();
            foreach (var form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
            Application.DoEvents();
        }
    }

    /// <summary>
    /// Answers windows as a user would: waits, inside whatever message loop is running, for an open
    /// form that matches, then acts on it.
    /// </summary>
    internal static class Ui
    {
        internal static readonly List<Timer> Pending = new();

        /// <summary>Acts once on the first visible open form that matches; call before the code that opens it.</summary>
        public static Timer WhenOpen(Func<Form, bool> match, Action<Form> act)
        {
            var timer = new Timer { Interval = 100 };
            Pending.Add(timer);
            timer.Tick += (_, _) =>
            {
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (form == null) return;
                timer.Stop();
                act(form);
            };
            timer.Start();
            return timer;
        }

        /// <summary>Clicks the button whose text is <paramref name="text"/> (ampersands ignored) anywhere in the control.</summary>
        public static void Press(Control root, string text)
        {
            var button = All(root).OfType<Button>().First(b => b.Text.Replace("&", "") == text);
            button.PerformClick();
        }

        /// <summary>Every control under root, depth first.</summary>
        public static IEnumerable<Control> All(Control root)
        {
            foreach (Control child in root.Controls)
            {
                yield return child;
                foreach (var grandChild in All(child)) yield return grandChild;
            }
        }

        /// <summary>Runs the message loop until the condition holds or the time runs out; returns the condition.</summary>
        public static bool Pump(Func<bool> condition, int milliseconds = 10000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return condition();
        }
    }
}
