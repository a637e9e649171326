/*
 * Runs the program against ACC and Vault projects served from a temporary folder made for each
 * test, which the cloud code finds through PLANTBATCH_CLOUD_FOLDER. The constructor builds both
 * served projects and two batch configurations, and Dispose puts the environment variables back,
 * disposes every open form and deletes the folder. Tests drive MainForm through the command line
 * parser or through its controls. Dialogs are answered by Ui.WhenOpen callbacks, which also keep
 * their texts for the assertions. The configurations copy each drawing to a .done file or touch a
 * file in the project folder, so which drawings ran is read back from the download folders.
 */
using System.Threading;
using System.Threading.Tasks;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList;
using FenroNor.PlantToolResources.Resources;
using FenroNor.PlantToolsCommon.Cloud;
using PlantBatch.Models;
using PlantBatch.Services;
using Xunit;

namespace PlantBatch.Tests
{
    /// <summary>
    /// ACC and Vault projects (J5, J8, J9, J13), served from a folder of their own made per test: one ACC
    /// project Hub/AccProj/PlantProj and one Vault project Plants/VProj, each with drawings A and B.
    /// </summary>
    public sealed class CloudTests : IDisposable
    {
        /// <summary>
        /// A fresh Guid gives each test instance its own folder, so served projects and downloads
        /// of different tests never mix.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "PlantBatchTests", "cloud_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// These are the values from before the constructor ran, put back in Dispose so the
        /// variables set here and in tests don't reach later tests.
        /// </summary>
        private readonly string? _oldFolder = Environment.GetEnvironmentVariable("PLANTBATCH_CLOUD_FOLDER");
        private readonly string? _oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        /// <summary>
        /// These are the texts of the message boxes closed by AnswerMessages, in the order they
        /// opened, and tests wait on its count.
        /// </summary>
        private readonly List<string> _dialogTexts = new();
        /// <summary>
        /// This holds the newest watcher registered by AnswerMessages, which is disposed with the
        /// test.
        /// </summary>
        private System.Windows.Forms.Timer? _answering;
        /// <summary>
        /// This is the ACC project folder as served, where tests write CheckOuts.txt with one line
        /// per drawing held, in the form drawing path|user.
        /// </summary>
        private readonly string _served;
        private readonly ConfigurationsFileKept _kept = new();

        public CloudTests()
        {
            _served = Serve("CloudDocumentService", "ACC", "Hub", "AccProj", "PlantProj");
            Serve("VaultDocumentServer", "Vault", "Srv", "Db", "Plants", "VProj");
            // The Vault server folder names the local working folder, so Vault downloads land
            // under work/Plants/VProj, where VaultLocal looks.
            File.WriteAllText(Path.Combine(_root, "Vault", "Srv", "Db", "EnforcedWorkingFolder.txt"), Path.Combine(_root, "work"));
            Environment.SetEnvironmentVariable("PLANTBATCH_CLOUD_FOLDER", _root);
            // The ACC working folder lies under the local application data, which Mono reads from here.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_root, "local"));
            // CloudProject touches ran.txt in the project folder, and CloudDrawings copies each
            // drawing beside itself; for example, B.dwg gives B.dwg.done, which tells the tests
            // that B ran.
            SaveConfiguration("CloudProject", "/usr/bin/touch", "\"[ProjectPath]\\ran.txt\"");
            SaveConfiguration("CloudDrawings", "/bin/cp", "\"[FilePathAndNameExt]\" \"[FilePathAndNameExt].done\"");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PLANTBATCH_CLOUD_FOLDER", _oldFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldData);
            _answering?.Dispose();
            _kept.Dispose();
            // The list is copied with ToList first, because disposing a form removes it from
            // Application.OpenForms while the loop would still be enumerating it.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
            // A file still in use leaves the folder behind rather than failing the test.
            try { Directory.Delete(_root, true); } catch (IOException) { }
        }

        /// <summary>
        /// This follows the served path Hub/AccProj/PlantProj under the CloudCliConsole folder of
        /// the local application data pointed at by XDG_DATA_HOME.
        /// </summary>
        private string AccLocal => Path.Combine(_root, "local", "CloudCliConsole", "ACC", "Hub", "AccProj", "PlantProj");
        private string VaultLocal => Path.Combine(_root, "work", "Plants", "VProj");
        /// <summary>
        /// The cloud console is started, queried and closed by this process id.
        /// </summary>
        private static int AppId => System.Diagnostics.Process.GetCurrentProcess().Id;

        /// <summary>
        /// Creates project P with category Ortho.dcf holding drawings A and B, marked with the
        /// given link element, and moves its folder to _root joined with path; for example,
        /// ("ACC","Hub","AccProj","PlantProj") gives _root/ACC/Hub/AccProj/PlantProj, which must
        /// not exist yet.
        /// </summary>
        private string Serve(string slnkElement, params string[] path)
        {
            var xml = TestProject.Create("P", new Dictionary<string, string[]> { ["Ortho.dcf"] = new[] { "A", "B" } }, slnkElement);
            var target = Path.Combine(new[] { _root }.Concat(path).ToArray());
            // Directory.Move needs the parent of the target to exist.
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            Directory.Move(Path.GetDirectoryName(xml)!, target);
            return target;
        }

        private static void SaveConfiguration(string name, string executable, string arguments)
        {
            var configurations = BatchConfigurationStorage.LoadConfigurations();
            // Any configuration of the same name is replaced, so saving a name twice leaves one
            // entry.
            configurations.RemoveAll(c => c.Name == name);
            configurations.Add(new BatchConfiguration { Name = name, Steps = { new BatchStep { Description = name, Executable = executable, Arguments = arguments, RunInHiddenMode = false } } });
            BatchConfigurationStorage.SaveConfigurations(configurations);
        }

        /// <summary>Answers every message box that opens with OK, keeping its texts.</summary>
        private void AnswerMessages() => _answering = Ui.WhenOpen(f => f.Text is "Information" or "Warning" or "Error", f =>
        {
            // The text of every control of the box is joined with newlines, so the message and the
            // button captions are checked together.
            _dialogTexts.Add(string.Join("\n", Ui.All(f).Select(c => c.Text)));
            Ui.Press(f, "OK");
            // This registers again after each answer so that later message boxes are answered too.
            AnswerMessages();
        });

        private static MainForm RunCommandLine(string args, bool run = true)
        {
            // Arguments are split at each space, so no option value may hold a space; a /DWGS path
            // would be cut at its first space.
            var options = new CommandLineParser().Parse(args.Split(' '), out var errors);
            options.ValidateAndNormalize(errors);
            Assert.Empty(errors);
            var form = new MainForm();
            form.ApplyCommandLineOptions(options);
            // Passes true only when neither Hidden nor NoMessages is set; with run false the
            // options are only applied and the test starts the work itself.
            if (run) form.ScheduleAutoExecute(!options.Hidden && !options.NoMessages);
            form.Show();
            return form;
        }

        /// <summary>Downloads the ACC project as the console does when a user opens it.</summary>
        private string DownloadAcc()
        {
            // The console is closed in finally even when the download fails, since tests assert
            // that no console is left ready.
            CloudCliConsole.Start(AppId, PlantBatchSettings.AutoCADVersion).Wait();
            try { return CloudCliConsole.DownloadProject(AppId, "Hub", "AccProj", "PlantProj").Result; }
            finally { CloudCliConsole.Close(AppId); }
        }

        /// <summary>Runs async work on this thread's message loop, as the program's window does.</summary>
        private static void Pump(Func<Task> work)
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var task = work();
            Assert.True(Ui.Pump(() => task.IsCompleted, 30000));
            // GetResult rethrows any failure of work here, so an exception inside the session
            // calls fails the test.
            task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// First throws when no control has that name, which fails the test at once.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control => Ui.All(form).OfType<T>().First(c => c.Name == name);

        [Theory]
        [InlineData("/PLATFORM=ACC /ACCHUB=Hub /ACCPROJECT=AccProj /PROJECT=PlantProj", false)]
        [InlineData("/PLATFORM=VAULT /VAULT=Srv /PROJECT=VProj", true)]
        public void J5_CommandLineDownloadsTheCloudProjectAndRunsTheConfigurationOnTheNamedDrawing(string args, bool vault)
        {
            // /DWGS names the drawing by its path in the local download folder.
            var local = vault ? VaultLocal : AccLocal;
            // Only B is named, so A must not run; /CLOSE lets the form dispose itself when done,
            // and the next line waits for that.
            var form = RunCommandLine(args + $" /CONFIG=CloudDrawings /CATEGORIES=ORTHO /DWGS={Path.Combine(local, "Ortho", "B.dwg")} /NOMESSAGES /CLOSE");

            Assert.True(Ui.Pump(() => form.IsDisposed, 30000));
            Assert.True(File.Exists(Path.Combine(local, "P.xml")));
            Assert.True(File.Exists(Path.Combine(local, "Ortho", "B.dwg.done")));
            Assert.False(File.Exists(Path.Combine(local, "Ortho", "A.dwg.done")));
            // The console started for the download has been closed again after the run.
            Assert.False(CloudCliConsole.IsReady(AppId));
        }

        [Theory]
        [InlineData(1, "Hub")]
        [InlineData(2, "Srv / Db")]
        public void J8_J9_ProjectComboOpensTheCloudProjectThroughItsDialog(int comboIndex, string shownServer)
        {
            var form = new MainForm();
            form.Show();
            var combo = Find<ImageComboBoxEdit>(form, "cmbProject");
            string? seen = null;
            AnswerProjectDialog(texts => seen = texts);

            // Index 1 opens the ACC dialog and index 2 the Vault dialog, and the downloaded P.xml
            // is then added to the combo with its path as description.
            combo.SelectedIndex = comboIndex;

            var expected = Path.Combine(comboIndex == 1 ? AccLocal : VaultLocal, "P.xml");
            Assert.True(Ui.Pump(() => combo.Properties.Items.Cast<ImageComboBoxItem>().Any(i => i.Description == expected)));
            // The server must appear among the dialog's texts: Hub for ACC, or Srv / Db for Vault.
            Assert.Contains(shownServer, seen);
            // Cloud icon 0 and Vault icon 1, also for the kind the downloaded project keeps (ProjectType Cloud 1, Vault 2).
            Assert.Equal(comboIndex - 1, combo.Properties.Items.Cast<ImageComboBoxItem>().First(i => i.Description == expected).ImageIndex);
            Assert.Equal((ProjectType)comboIndex, ProjectUtilities.GetProjectType(expected));
            Assert.False(CloudCliConsole.IsReady(AppId));
        }

        [Fact]
        public void CollaborationProjectThatFailsToDownloadShowsTheErrorWithoutTheWaitForm()
        {
            // "Broken" comes first in the dialog's list and has no project file to download.
            var broken = Serve("CloudDocumentService", "ACC", "Hub", "AccProj", "Broken");
            // Without P.xml the Broken project has nothing to open.
            File.Delete(Path.Combine(broken, "P.xml"));
            var form = new MainForm();
            form.Show();
            string? error = null;
            var waitFormOpen = false;
            AnswerProjectDialog(_ => { });
            // Whether the wait form is visible is read while the error box is open, so it must
            // already be hidden when the error shows.
            Ui.WhenOpen(f => f.Text == "Error", f =>
            {
                error = string.Join("\n", Ui.All(f).Select(c => c.Text));
                waitFormOpen = Application.OpenForms.Cast<Form>().Any(w => w.Visible && w.Text == PlantToolsResources.PlantCloud_DownloaingPlantProject);
                Ui.Press(f, "OK");
            });

            // Index 1 opens the ACC dialog, whose first entry is Broken.
            Find<ImageComboBoxEdit>(form, "cmbProject").SelectedIndex = 1;

            Assert.True(Ui.Pump(() => error != null, 30000));
            Assert.Contains("no project file", error);
            Assert.False(waitFormOpen);
        }

        /// <summary>Picks the first entry of each list of the ACC or Vault dialog once it is filled, as a user would, and presses OK.</summary>
        private static void AnswerProjectDialog(Action<string> seen) => Ui.WhenOpen(f => f is OpenCollaborationProjectDialog or OpenVaultProjectDialog, dialog =>
        {
            foreach (var list in Ui.All(dialog).OfType<ListControl>())
            {
                // The test waits until the list is filled, since entries may arrive after the
                // dialog opens.
                Assert.True(Ui.Pump(() => list is ComboBox c ? c.Items.Count > 0 : ((ListBox)list).Items.Count > 0));
                list.SelectedIndex = 0;
            }
            // The texts are joined after the picks, so they include the chosen hub or server.
            seen(string.Join("|", Ui.All(dialog).Select(c => c.Text)));
            Ui.Press(dialog, "OK");
        });

        [Fact]
        public void J13_ExecuteOnAnAccProjectChecksOutAndReportsTheDrawingHeldByAnother()
        {
            // B is held by another user before the project is downloaded.
            File.WriteAllText(Path.Combine(_served, "CheckOuts.txt"), "Ortho/B.dwg|someoneelse\n");
            var project = DownloadAcc();
            var form = RunCommandLine($"/PLATFORM=NORMAL /PROJECT={project} /CATEGORIES=ORTHO /CONFIG=CloudDrawings", run: false);
            // Ticks the drawings' folder, as a user does.
            Ui.All(Find<TreeList>(form, "treeDrawings")).OfType<TreeView>().Single().Nodes[0].Checked = true;
            AnswerMessages();

            Ui.Press(form, "Execute");

            // Two message boxes are expected, and the first names the checkout failure log.
            Assert.True(Ui.Pump(() => _dialogTexts.Count == 2, 30000));
            Assert.True(File.Exists(Path.Combine(AccLocal, "Ortho", "A.dwg.done")));
            Assert.False(File.Exists(Path.Combine(AccLocal, "Ortho", "B.dwg.done")));
            var log = Directory.GetFiles(AccLocal, "PlantBatch failed to checkout - *.log").Single();
            Assert.EndsWith("B.dwg", File.ReadAllText(log).Trim());
            Assert.Contains(Path.GetFileName(log), _dialogTexts[0]);
            // The file ends as it began, so no checkout taken by the run is left and B's holder is
            // untouched.
            Assert.Equal(new[] { "Ortho/B.dwg|someoneelse" }, File.ReadAllLines(Path.Combine(_served, "CheckOuts.txt")));
        }

        [Theory]
        [InlineData("/ACCHUB=Nope", true, "PlantProj")]
        [InlineData("/ACCHUB=Hub", false, "not installed")]
        public void CommandLineCloudRunThatCannotDownloadWarnsAndRunsNothing(string hub, bool served, string message)
        {
            // With no served folder the cloud tools are reported as not installed, which is the
            // second case.
            if (!served) Environment.SetEnvironmentVariable("PLANTBATCH_CLOUD_FOLDER", null);
            AnswerMessages();

            // In the first case hub Nope is not served, and the warning must name PlantProj.
            var form = RunCommandLine($"/PLATFORM=ACC {hub} /ACCPROJECT=AccProj /PROJECT=PlantProj /CONFIG=CloudProject");

            Assert.True(Ui.Pump(() => _dialogTexts.Count == 1));
            Assert.Contains(message, _dialogTexts[0]);
            // Nothing is downloaded in either case.
            Assert.False(Directory.Exists(AccLocal));
            form.Dispose();
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("CloudDocumentServiceLink")]
        public async Task BeginSessionGivesNoSessionForLocalProjects(string? slnkElement)
        {
            // A null input gives an empty path, "" gives a project with no link element, and the
            // third case marks it with an element name other than the CloudDocumentService and
            // VaultDocumentServer names that Serve uses.
            var project = slnkElement == null ? string.Empty : TestProject.Create("Local", new Dictionary<string, string[]>(), slnkElement == "" ? null : slnkElement);
            Assert.Null(await new CloudDrawingService().BeginSessionAsync(project, null!));
        }

        [Fact]
        public void SessionSortsDrawingsAndReleasesOnlyItsOwnCheckOuts()
        {
            var project = DownloadAcc();
            // A is held by this user and B by another.
            File.WriteAllText(Path.Combine(_served, "CheckOuts.txt"), $"Ortho/A.dwg|{Environment.UserName}\nOrtho/B.dwg|someoneelse\n");
            // C is served but was not part of the earlier download, and Gone is neither served nor
            // local.
            File.Copy(Path.Combine(_served, "Ortho", "B.dwg"), Path.Combine(_served, "Ortho", "C.dwg"));
            var dwg = new[] { "A", "B", "C", "Gone" }.Select(n => Path.Combine(AccLocal, "Ortho", n + ".dwg")).ToList();
            Directory.CreateDirectory(Path.GetDirectoryName(dwg[0])!);
            // This local edit must survive DownloadAsync.
            File.WriteAllText(dwg[0], "local edit");
            using var owner = new Form();

            var result = new CheckoutResult();
            Pump(async () =>
            {
                var session = await new CloudDrawingService().BeginSessionAsync(project, owner);
                Assert.True(session!.IsReady);
                await session.DownloadAsync(dwg);
                result = await session.CheckOutAsync(dwg);
                // Only checkouts taken by this session are undone, which here is C alone.
                await session.UndoCheckOutAsync(result.CheckedOutByPB);
                await session.DisposeAsync();
            });

            // A stays as edited (not re-downloaded) and checked out by this user; C was checked out here and undone;
            // B is held by another user and Gone is not served.
            Assert.Equal("local edit", File.ReadAllText(dwg[0]));
            Assert.True(File.Exists(dwg[2]));
            // Usable keeps the input order of A and C, and Blocked lists B and Gone in the same
            // order.
            Assert.Equal(new[] { dwg[0], dwg[2] }, result.Usable);
            Assert.Equal(new[] { dwg[2] }, result.CheckedOutByPB);
            Assert.Equal(new[] { dwg[1], dwg[3] }, result.Blocked);
            // A stays checked out by this user, as it was before the session.
            Assert.Equal(new[] { $"Ortho/A.dwg|{Environment.UserName}", "Ortho/B.dwg|someoneelse" }, File.ReadAllLines(Path.Combine(_served, "CheckOuts.txt")));
            // DisposeAsync closed the console.
            Assert.False(CloudCliConsole.IsReady(AppId));
        }
    }
}
