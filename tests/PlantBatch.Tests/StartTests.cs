/*
 * Launches PlantBatch.exe under mono with HOME, TMP and TMPDIR set to a fresh folder, watches its
 * windows through xdotool, and checks the main window, the help and error dialogs, the log and the
 * exit codes. The remaining facts call CommandLineParser, ValidateAndNormalize and
 * PlantToolsAssemblyResolver in process. WaitForNewWindow compares against a window list taken
 * before start, so each fact must take that list before starting its process.
 */
using System.Diagnostics;
using System.Reflection;
using System.Reflection.Emit;
using FenroNor.PlantTools.AssemblyResolution;
using PlantBatch.Services;
using Xunit;

namespace PlantBatch.Tests
{
    /// <summary>
    /// Starts PlantBatch.exe as a user does, on the tests' display, in a home and temp folder of its own.
    /// </summary>
    public class StartTests
    {
        private static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlantBatch.exe");

        private static Process Start(string folder, params string[] args)
        {
            // Arguments are joined with spaces and not quoted, so a caller quotes any argument
            // holding spaces itself, as the /PROJECT argument is.
            var info = new ProcessStartInfo("mono", "\"" + Exe + "\" " + string.Join(" ", args)) { UseShellExecute = false };
            // All three point at the test folder, so home and temp files such as PlantBatch.log
            // land there.
            foreach (var name in new[] { "HOME", "TMP", "TMPDIR" }) info.EnvironmentVariables[name] = folder;
            return Process.Start(info)!;
        }

        /// <summary>
        /// Returns one window id per output line; "." matches any name, and topLevel limits the
        /// search depth to 1.
        /// </summary>
        private static string[] VisibleWindows(string name = ".", bool topLevel = false) => Xdotool($"search --onlyvisible{(topLevel ? " --maxdepth 1" : "")} --name \"{name}\"")
            .Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

        private static string Xdotool(string args)
        {
            using var process = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true })!;
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        /// <summary>Waits for a top-level window (not one of its controls' windows) that was not there before; returns its id and name, or null.</summary>
        private static (string Id, string Name)? WaitForNewWindow(string[] before, Process process)
        {
            // Polls up to 300 times at 100 ms, about 30 seconds, stopping early once the process
            // has exited.
            for (var i = 0; i < 300 && !process.HasExited; i++)
            {
                // Windows present before start are excluded, so only windows the new process
                // opened are found.
                var id = VisibleWindows(topLevel: true).Except(before).FirstOrDefault();
                if (id != null) return (id, Xdotool("getwindowname " + id).Trim());
                System.Threading.Thread.Sleep(100);
            }
            return null;
        }

        private static string NewFolder()
        {
            // A GUID name gives every run a folder of its own.
            var folder = Path.Combine(Path.GetTempPath(), "PlantBatchTests", "start_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void NoArgumentsOpensTheMainWindowAndLogsTheStart()
        {
            var folder = NewFolder();
            var before = VisibleWindows();
            using var process = Start(folder);
            var window = WaitForNewWindow(before, process);
            try
            {
                Assert.NotNull(window);
                Assert.Contains("(AutoCAD 2027, .NET Framework", window!.Value.Name);
                // The start line is read from the log in the process's own home folder.
                Assert.Contains("[Base Initialize] - PlantBatch ... start", File.ReadAllText(Path.Combine(folder, "PlantBatch.log")));
            }
            finally
            {
                // Killed in finally, so a failed assert leaves no running instance behind.
                if (!process.HasExited) process.Kill();
            }
        }

        [Theory]
        [InlineData(0, "/HELP", "/NOMESSAGES")]
        [InlineData(1, "/PLATFORM=NORMAL /PROJECT=missing.xml", "/CONFIG")]
        [InlineData(1, "/PLATFORM=NORMAL /PROJECT=missing.xml", "missing.xml")]
        public void HelpAndBadCommandLinesShowOneDialogAndExit(int exitCode, string args, string shown)
        {
            var before = VisibleWindows();
            using var process = Start(NewFolder(), args);
            var window = WaitForNewWindow(before, process);
            Assert.NotNull(window);
            // The pause lets every window of the dialog appear before their names are read.
            System.Threading.Thread.Sleep(1000);
            var texts = VisibleWindows().Except(before).Select(id => Xdotool("getwindowname " + id)).ToList();
            Assert.Contains(texts, text => text.Contains(shown));
            Assert.DoesNotContain(texts, text => text.Contains("(AutoCAD"));
            // Return sent to the new window dismisses the dialog so the process can exit.
            Xdotool("key --window " + window!.Value.Id + " Return");
            Assert.True(process.WaitForExit(30000));
            Assert.Equal(exitCode, process.ExitCode);
        }

        [Fact]
        public void CommandLineRunThatFailsToStartExitsWithOne()
        {
            using var kept = new ConfigurationsFileKept();
            Directory.CreateDirectory(Path.GetDirectoryName(BatchConfigurationStorage.ConfigurationPath)!);
            // A configuration file cut off mid-element, which the command-line run must answer
            // with exit code 1.
            File.WriteAllText(BatchConfigurationStorage.ConfigurationPath, "<BatchConfigurations><Batch");   // cut short
            var project = TestProject.Create("Broken", new Dictionary<string, string[]>());

            // The project argument is quoted because Start joins arguments without quoting.
            using var process = Start(NewFolder(), "/PLATFORM=NORMAL", "\"/PROJECT=" + project + "\"", "/CONFIG=c", "/NOMESSAGES", "/CLOSE");

            Assert.True(process.WaitForExit(30000));
            Assert.Equal(1, process.ExitCode);
        }

        /// <summary>
        /// Each bad command line yields an error naming what is wrong: an unknown switch, /PROJECT
        /// without a value, an unknown platform, an unknown category, a missing project file, or
        /// the /ACCHUB and /ACCPROJECT switches.
        /// </summary>
        [Theory]
        [InlineData(new[] { "/FOO" }, "FOO")]
        [InlineData(new[] { "/PLATFORM=NORMAL", "/PROJECT" }, "/PROJECT")]
        [InlineData(new[] { "/PLATFORM=MARS" }, "MARS")]
        [InlineData(new[] { "/PLATFORM=NORMAL", "/PROJECT=x.xml", "/CONFIG=c", "/CATEGORIES=PID,HVAC" }, "HVAC")]
        [InlineData(new[] { "/PLATFORM=NORMAL", "/PROJECT=nowhere/x.xml", "/CONFIG=c" }, "nowhere/x.xml")]
        [InlineData(new[] { "/PLATFORM=ACC", "/PROJECT=p", "/CONFIG=c" }, "/ACCHUB, /ACCPROJECT")]
        public void CommandLineErrorsNameWhatIsWrong(string[] args, string named)
        {
            var options = new CommandLineParser().Parse(args, out var errors);
            options.ValidateAndNormalize(errors);
            Assert.Contains(errors, e => e.Contains(named));
        }

        [Fact]
        public void DrawingOutsideTheCategoriesIsAnError()
        {
            var project = TestProject.Create("Alpha", new Dictionary<string, string[]> { ["ProcessPower.dcf"] = new[] { "P-001" } });
            // /DWGS uses the [PROJECTPATH] placeholder; a drawing under Iso with only PID allowed
            // gives exactly one error, while the PID drawing gives none.
            var options = new CommandLineParser().Parse(new[] { "/PLATFORM=NORMAL", "/PROJECT=" + project, "/CONFIG=c", "/CATEGORIES=PID", "/DWGS=[PROJECTPATH]\\Iso\\I-001.dwg" }, out var errors);
            options.ValidateAndNormalize(errors);
            Assert.Single(errors);
            options = new CommandLineParser().Parse(new[] { "/PLATFORM=NORMAL", "/PROJECT=" + project, "/CONFIG=c", "/CATEGORIES=PID", "/DWGS=[PROJECTPATH]\\PID\\P-001.dwg" }, out errors);
            options.ValidateAndNormalize(errors);
            Assert.Empty(errors);
        }

        [Fact]
        public void ResolverLoadsFromTheFirstFolderThatHasTheAssembly()
        {
            var name = "Probe" + Guid.NewGuid().ToString("N");
            var folders = new[] { NewFolder(), NewFolder(), NewFolder() };
            SaveAssembly(name, folders[1], "First");
            SaveAssembly(name, folders[2], "Second");
            // The full assembly name, in the form a resolve handler receives.
            var args = new ResolveEventArgs(name + ", Version=0.0.0.0, Culture=neutral, PublicKeyToken=null");

            // With only the empty first folder, nothing is found and the result is null.
            Assert.Null(PlantToolsAssemblyResolver.ResolveViaAppDomain(args, new List<string> { folders[0] }));
            // The second and third folders both hold the name; finding the type First shows the
            // earlier folder wins.
            var assembly = PlantToolsAssemblyResolver.ResolveViaAppDomain(args, folders.ToList());
            Assert.NotNull(assembly!.GetType("First"));
        }

        private static void SaveAssembly(string name, string folder, string typeName)
        {
            // Save access together with a directory lets Save write the dll into that folder.
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, folder);
            builder.DefineDynamicModule(name, name + ".dll").DefineType(typeName, TypeAttributes.Public).CreateType();
            builder.Save(name + ".dll");
        }
    }
}
