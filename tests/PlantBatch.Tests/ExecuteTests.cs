/*
 * Runs batch configurations end to end against throwaway projects, both from the main window's
 * Execute button and from command-line options applied the way the program applies them. Each test
 * saves its configuration through `Save`, which appends it to the configurations loaded when the
 * test instance was built. The tests then pump the UI until a watched window, a disposed form or
 * an output file shows the run has reached its point. The remaining theories call
 * `VariableResolver`, `BatchExecutionService` and the hidden-mode launcher directly and check the
 * text they produce. A stub executable under the repository's stubs folder writes acad.log in the
 * project folder, and the tests compare that log line by line.
 */
using System.Reflection;
using FenroNor.PlantToolResources.Resources;
using PlantBatch.Models;
using PlantBatch.Services;
using Xunit;

namespace PlantBatch.Tests
{
    /// <summary>J4 (command-line run) and J13 (Execute) on a local project, and the rules they rest on.</summary>
    public class ExecuteTests : IDisposable
    {
        /// <summary>
        /// Four levels up from the test output folder, where the stubs folder is expected.
        /// </summary>
        private static readonly string Repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
        private static readonly string Acad = Path.Combine(Repo, "stubs", "AutoCAD", "acad.exe");
        /// <summary>
        /// Field initializers run in declaration order, so this list is read before `_kept` is
        /// created. xUnit builds an instance for each test, so each test starts from the stored
        /// list.
        /// </summary>
        private readonly List<BatchConfiguration> _savedConfigurations = BatchConfigurationStorage.LoadConfigurations();

        private readonly ConfigurationsFileKept _kept = new();

        public void Dispose() => _kept.Dispose();

        [Fact]
        public void J13_Execute_RunsHiddenAutoCADStepAsksShowsProgressAndRemovesBatchFile()
        {
            var project = NewProject();
            var dir = Path.GetDirectoryName(project)!;
            var config = Save(new BatchConfiguration
            {
                Name = "J13 " + Guid.NewGuid().ToString("N"), ShowDialogBeforeExecutingScript = true, KillExecutableWithDelay = true, RemoveBatchFile = true,
                Steps = { new BatchStep { Executable = Acad, Arguments = "/b \"[ScriptFile]\"", ExecScript = "_.OPEN \"[FilePathAndNameExt]\"", RunInHiddenMode = true } }
            });
            using var form = new MainForm();
            // `[PROJECTPATH]` in `/DWGS` is expanded against the project, which selects P1 and P2
            // from the PID category.
            form.ApplyCommandLineOptions(Options("/PLATFORM=NORMAL", "/PROJECT=" + project, "/CONFIG=" + config.Name, "/CATEGORIES=PID", @"/DWGS=[PROJECTPATH]\PID\P1.dwg,[PROJECTPATH]\PID\P2.dwg"));
            form.Show();
            string? progress = null, asked = null;
            var completed = false;
            // Matches the confirmation that `ShowDialogBeforeExecutingScript` asks for: any window
            // other than the main form that has a Yes button.
            using var question = Ui.WhenOpen(f => f is not MainForm && Ui.All(f).OfType<Button>().Any(b => b.Text == "Yes"), f =>
            {
                asked = Texts(f);
                // While the run waits on this question, a status line naming P1.dwg is written to
                // the project folder. The handler then pumps for up to 5 seconds until the status
                // bar shows it, and captures the bar's text.
                File.WriteAllText(Path.Combine(dir, BatchWatchdog.StatusFileName), "1|2|" + dir + "/PID/P1.dwg");
                Ui.Pump(() => StatusText(form).Contains("P1.dwg"), 5000);
                progress = StatusText(form);
                Ui.Press(f, "Yes");
            });
            using var completion = Ui.WhenOpen(f => Texts(f).Contains(PlantToolsResources.Msg_BatchProcessingCompleted_Content0), f => { completed = true; Ui.Press(f, "OK"); });

            // The resource caption carries a mnemonic marker, which is stripped to match the
            // button's text.
            Ui.Press(form, PlantToolsResources.PB_Execute.Replace("&", ""));

            Assert.True(Ui.Pump(() => completed, 30000));
            Assert.Contains(Path.Combine(dir, "PlantBatch.scr"), asked);
            Assert.Contains("P1.dwg", progress);
            // The first line is the stub's command line, with the expanded script path. The others
            // are the script lines that the stub echoes, each indented by two spaces, with one
            // `_.OPEN` per drawing.
            Assert.Equal(new[] { $"acad.exe /b {dir}/PlantBatch.scr", $"  _.OPEN \"{dir}/PID/P1.dwg\"", $"  _.OPEN \"{dir}/PID/P2.dwg\"" },
                File.ReadAllLines(Path.Combine(dir, "acad.log")));
            // `KillExecutableWithDelay` leaves the counter file in the project folder.
            Assert.True(File.Exists(Path.Combine(dir, BatchWatchdog.CounterFileName)));
            // `RemoveBatchFile` is set, so no batch file named after the configuration may remain
            // in the temp folder.
            Assert.Empty(Directory.GetFiles(Path.GetTempPath(), config.Name + " - *.bat"));
        }

        [Fact]
        public void Execute_StepWithMissingExecutable_ShowsNotAvailableAndWritesNoBatchFile()
        {
            var config = Save(new BatchConfiguration { Name = "Missing " + Guid.NewGuid().ToString("N"), Steps = { new BatchStep { Executable = "/nowhere/tool.exe" } } });
            using var form = new MainForm();
            form.ApplyCommandLineOptions(Options("/PLATFORM=NORMAL", "/PROJECT=" + NewProject(), "/CONFIG=" + config.Name));
            form.Show();
            string? warning = null;
            // Answers the first box that opens and keeps its text, so both the executable's name
            // and the instruction can be checked.
            using var timer = Ui.WhenOpen(f => f is not MainForm, f => { warning = Texts(f); Ui.Press(f, "OK"); });

            Ui.Press(form, PlantToolsResources.PB_Execute.Replace("&", ""));

            Assert.True(Ui.Pump(() => warning != null, 10000));
            Assert.Contains("tool.exe", warning);
            Assert.Contains(PlantToolsResources.Msg_ExecutableNotAvailable_MainInstruction, warning);
            // The missing executable is reported before any batch file is written.
            Assert.Empty(Directory.GetFiles(Path.GetTempPath(), config.Name + " - *.bat"));
        }

        [Fact]
        public void CommandLineDrawingNotInTheProject_IsNamedInTheWarning()
        {
            string? warning = null;
            // Armed before the form exists, because the warning comes from applying the options.
            using var timer = Ui.WhenOpen(f => f is not MainForm, f => { warning = Texts(f); Ui.Press(f, "OK"); });
            using var form = new MainForm();

            // The project has only P1 and P2 under PID, so P9 must be named as not found.
            form.ApplyCommandLineOptions(Options("/PLATFORM=NORMAL", "/PROJECT=" + NewProject(), "/CONFIG=c", "/CATEGORIES=PID", @"/DWGS=[PROJECTPATH]\PID\P9.dwg"));

            Assert.True(Ui.Pump(() => warning != null));
            Assert.Contains("P9.dwg", warning, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void J4_CommandLineRun_Hidden_ExecutesWithoutMessagesAndCloses()
        {
            var project = NewProject();
            var dir = Path.GetDirectoryName(project)!;
            var config = Save(ToolConfiguration());

            // /HIDDEN passes false to `ScheduleAutoExecute` and hides the window, so the run can
            // end only in disposal.
            var form = StartAsProgramDoes(project, config.Name, "/HIDDEN");

            Assert.True(Ui.Pump(() => form.IsDisposed, 30000));
            Assert.Equal("pre Run", File.ReadAllText(Path.Combine(dir, "pre.txt")).Trim());
            // Each drawing gets its own run of the step, because its arguments use the per-drawing
            // `[FileNameExt]`; the sh command appends one name per run.
            Assert.Equal(new[] { "P1.dwg", "P2.dwg" }, File.ReadAllLines(Path.Combine(dir, "exec.txt")));
            // `[DrawingCount]` in the post script resolves to 2 for the two selected drawings.
            Assert.Equal("post 2", File.ReadAllText(Path.Combine(dir, "post.txt")).Trim());
        }

        [Theory]
        [InlineData("/NOMESSAGES", false, false)]
        [InlineData("/CLOSE", true, true)]
        public void CommandLineRun_OptionsDecideCompletionMessageAndClosing(string option, bool expectMessage, bool expectClosed)
        {
            var project = NewProject();
            var config = Save(ToolConfiguration());
            var messaged = false;
            using var timer = Ui.WhenOpen(f => Texts(f).Contains(PlantToolsResources.Msg_BatchProcessingCompleted_Content0), f => { messaged = true; Ui.Press(f, "OK"); });

            var form = StartAsProgramDoes(project, config.Name, option);

            // post.txt comes from the post script, so it marks that the run has reached its end
            // before the outcome is judged.
            Assert.True(Ui.Pump(() => File.Exists(Path.Combine(Path.GetDirectoryName(project)!, "post.txt")), 30000));
            // A 3-second pump is the window in which a closing form must be disposed; the
            // /NOMESSAGES row expects it to stay open.
            Assert.Equal(expectClosed, Ui.Pump(() => form.IsDisposed, 3000));
            Assert.Equal(expectMessage, messaged);
            // Disposes the form that the /NOMESSAGES row leaves open.
            form.Dispose();
        }

        [Theory]
        [InlineData("[FileNameExt]", 1, "b.dwg")]
        [InlineData("[filename] [DrawingIndex]/[DrawingCount]", 1, "b 2/2")]
        [InlineData("[FilePathAndName]|[FilePath]", 0, "/p/Dwg/a|/p/Dwg")]
        [InlineData("[FileNameAll] [FilePathAndNameExtAll]", -1, "a,b /p/Dwg/a.dwg,/p/Dwg/b.dwg")]
        [InlineData("[FileName] [DrawingIndex]", -1, "a 1")]
        [InlineData("[ProjectName] [ProjectPath] [ProjectPathAndName]", -1, "Plant /p /p/Plant.xml")]
        [InlineData("[ScriptFile] [StatusFile]", -1, "/p/PlantBatch.scr /p/PlantBatchStatus.txt")]
        [InlineData("[D:YYYY-MM-DD]_[T:HH]", -1, "{date}_{time}")]
        public void VariableResolver_ResolvesVariables(string text, int drawing, string expected)
        {
            var drawings = new List<string> { "/p/Dwg/a.dwg", "/p/Dwg/b.dwg" };
            // Taken before resolving; the expected text is built from this time with the format
            // "yyyy-MM-dd" and the hour.
            var now = DateTime.Now;

            var resolved = new VariableResolver().ResolveProjectVariables(text, "/p/Plant.xml", drawings,
                drawing < 0 ? null : drawings[drawing], "/p/PlantBatch.scr", false, "/p/PlantBatchStatus.txt");

            Assert.Equal(expected.Replace("{date}", now.ToString("yyyy-MM-dd")).Replace("{time}", now.ToString("HH")), resolved);
        }

        [Theory]
        [InlineData("/x/tool", "[FileName]", false, "pre", "", "post", "pre|\"/x/tool\" a|\"/x/tool\" b|post", null)]
        [InlineData("/x/tool", "-v", true, "", "", "", "\"/x/tool\" -v|\"/x/tool\" -v", null)]
        [InlineData("\"/x/tool\"", "[FileNameAll]", false, "", "", "", "\"/x/tool\" a,b", null)]
        [InlineData("/x/ACAD.EXE", "/b \"[ScriptFile]\"", false, "pre", "open [FileName]", "post\n\nquit", "\"/x/ACAD.EXE\" /b \"{p}/PlantBatch.scr\"", "pre|open a|open b|post|quit")]
        [InlineData("/x/acad.exe", "/b \"[ScriptFile]\"", false, "", "zoom [DrawingCount]", "", "\"/x/acad.exe\" /b \"{p}/PlantBatch.scr\"", "zoom 2")]
        [InlineData("/x/acad.exe", "/b x.scr", false, "pre", "open [FileName]", "", "\"/x/acad.exe\" /b x.scr", null)]
        public void BatchExecutionService_WritesBatchAndScriptLines(string exe, string args, bool separately, string pre, string exec, string post, string batch, string? script)
        {
            // A project with no drawing files; the two drawings are passed explicitly below.
            var project = TestProject.Create("Lines", new Dictionary<string, string[]>());
            var dir = Path.GetDirectoryName(project)!;
            var configuration = new BatchConfiguration { Name = "Lines", Steps = { new BatchStep { Executable = exe, Arguments = args, ExecuteSeparately = separately, PreScript = pre, ExecScript = exec, PostScript = post } } };

            // The rows show these rules. A bare executable is quoted and a quoted one is kept as
            // it is. A per-drawing variable, or `ExecuteSeparately`, writes one line per drawing.
            // Pre and post scripts become batch lines unless the arguments name `[ScriptFile]`.
            // When they do, the script file takes them, with blank lines dropped and with exec
            // repeated only when it uses a per-drawing variable.
            var batchFile = new BatchExecutionService(new VariableResolver()).PrepareBatchFile(configuration, project, new List<string> { dir + "/a.dwg", dir + "/b.dwg" }, out var scriptFile);

            Assert.Equal(batch.Replace("{p}", dir).Split('|'), File.ReadAllLines(batchFile));
            // A null expectation means no script file was produced, as in the row whose arguments
            // name a fixed x.scr.
            Assert.Equal(script?.Split('|'), scriptFile == null ? null : File.ReadAllLines(scriptFile));
            File.Delete(batchFile);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RunBatchFile_RunsAutoCADStepsWithEitherLauncherEachWithItsOwnScript(bool hidden)
        {
            var project = NewProject();
            var dir = Path.GetDirectoryName(project)!;
            var configuration = new BatchConfiguration { Name = "Run", Steps =
            {
                new BatchStep { Executable = Acad, Arguments = "/b \"[ScriptFile]\"", ExecScript = "regen", RunInHiddenMode = hidden },
                new BatchStep { Executable = Acad, Arguments = "/b \"[ScriptFile]\"", ExecScript = "zoom", RunInHiddenMode = hidden }
            } };
            var service = new BatchExecutionService(new VariableResolver());
            // This overload takes no script out-parameter and receives an empty drawing list, so
            // each step's script holds only its exec line.
            var batchFile = service.PrepareBatchFile(configuration, project, new List<string>());

            service.RunBatchFile(batchFile, configuration, project);

            // Each step gets its own script, PlantBatch.scr and then PlantBatch2.scr, and the log
            // is the same whichever launcher the hidden flag picks.
            Assert.Equal(new[] { $"acad.exe /b {dir}/PlantBatch.scr", "  regen", $"acad.exe /b {dir}/PlantBatch2.scr", "  zoom" }, File.ReadAllLines(Path.Combine(dir, "acad.log")));
            File.Delete(batchFile);
        }

        [Theory]
        [InlineData("C:/Program Files/Autodesk/AutoCAD 2025/ACAD.EXE", true)]
        [InlineData("/x/accoreconsole.exe", true)]
        [InlineData("/x/acad.exe.d/tool", true)]
        [InlineData("/x/notepad.exe", false)]
        [InlineData(null, false)]
        public void HiddenModeLauncher_RecognisesAutoCADExecutables(string? executable, bool expected)
        {
            using var launcher = new AutoCADLauncherStealthMode();
            // The rows show a case-insensitive match: ACAD.EXE and accoreconsole.exe count, a path
            // that merely contains acad.exe as a folder name counts too, and null does not.
            Assert.Equal(expected, launcher.IsAutoCADExecutable(executable));
        }

        [Theory]
        [InlineData(true, "")]
        [InlineData(false, "5")]
        public void RunBatchFile_KillWithDelayClearsTheCounterFileInTheProjectFolder(bool kill, string expected)
        {
            var project = NewProject();
            var counter = Path.Combine(Path.GetDirectoryName(project)!, BatchWatchdog.CounterFileName);
            // Seeded with "5" so the test can tell whether the run emptied the file or left it
            // alone.
            File.WriteAllText(counter, "5");
            var configuration = new BatchConfiguration { Name = "Kill", KillExecutableWithDelay = kill, KillDelaySeconds = 0, Steps = { new BatchStep { Executable = "/bin/true" } } };
            var service = new BatchExecutionService(new VariableResolver());
            var batchFile = service.PrepareBatchFile(configuration, project, new List<string>());

            service.RunBatchFile(batchFile, configuration, project);

            // With the kill flag on and a delay of 0, the counter is emptied; with it off, the
            // file keeps "5".
            Assert.Equal(expected, File.ReadAllText(counter));
            File.Delete(batchFile);
        }

        /// <summary>
        /// Keys name .dcf files and values their drawings, which gives P1 and P2 under PID and A1
        /// elsewhere in a project named Run.
        /// </summary>
        private static string NewProject() => TestProject.Create("Run", new Dictionary<string, string[]>
        {
            ["ProcessPower.dcf"] = new[] { "P1", "P2" },
            ["Piping.dcf"] = new[] { "A1" }
        });

        private static BatchConfiguration ToolConfiguration() => new()
        {
            Name = "J4 " + Guid.NewGuid().ToString("N"),
            RemoveBatchFile = true,
            Steps =
            {
                new BatchStep
                {
                    // The sh command appends each drawing's name and extension to exec.txt; the
                    // pre and post scripts write the project name and the drawing count.
                    Executable = "/bin/sh", Arguments = "-c \"echo [FileNameExt] >> '[ProjectPath]/exec.txt'\"",
                    PreScript = "echo pre [ProjectName] > \"[ProjectPath]\\pre.txt\"", PostScript = "echo post [DrawingCount] > \"[ProjectPath]\\post.txt\""
                }
            }
        };

        private BatchConfiguration Save(BatchConfiguration configuration)
        {
            // Cleared so that only the command-line options decide whether the completion message
            // appears.
            BatchConfigurationStorage.NoCompletionDialog = false;
            // Appends to the list read at construction, so the configurations already stored are
            // written back together with the test's entry.
            BatchConfigurationStorage.SaveConfigurations(_savedConfigurations.Append(configuration));
            return configuration;
        }

        /// <summary>Parses, validates and joins the command line to a new main window as Program does.</summary>
        private static MainForm StartAsProgramDoes(string project, string config, string option)
        {
            var options = Options("/PLATFORM=NORMAL", "/PROJECT=" + project, "/CONFIG=" + config, "/CATEGORIES=PID", @"/DWGS=[PROJECTPATH]\PID\P1.dwg,[PROJECTPATH]\PID\P2.dwg", option);
            var form = new MainForm();
            form.ApplyCommandLineOptions(options);
            // Auto-execution may show its messages only when neither /HIDDEN nor /NOMESSAGES was
            // given.
            form.ScheduleAutoExecute(!options.Hidden && !options.NoMessages);
            if (options.Hidden)
            {
                // Under Mono, turning ShowInTaskbar off once shown recreates the window's handle and leaves a stale
                // window that later gets mouse messages; the exception that raises makes Mono close every form and
                // quit the next modal loop, breaking later tests. Turned off first, the Shown below changes nothing.
                form.ShowInTaskbar = false;
                form.Shown += (_, _) => { form.ShowInTaskbar = false; form.WindowState = FormWindowState.Minimized; form.Visible = false; };
            }
            form.Show();
            return form;
        }

        private static CommandLineOptions Options(params string[] args)
        {
            // Parses and then validates; any error fails the test with the errors joined into its
            // message.
            var options = new CommandLineParser().Parse(args, out var errors);
            options.ValidateAndNormalize(errors);
            Assert.True(errors.Count == 0, string.Join("; ", errors));
            return options;
        }

        /// <summary>
        /// Unlike the dialog tests, this joins the text of every control, buttons included, one per
        /// line.
        /// </summary>
        private static string Texts(Form form) => string.Join("\n", Ui.All(form).Select(c => c.Text));

        private static string StatusText(MainForm form) =>
            ((DevExpress.XtraBars.BarStaticItem)typeof(MainForm).GetField("statusMessageLabel", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(form)).Caption ?? string.Empty;
    }
}
