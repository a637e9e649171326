/*
 * Drives the real main form through its controls and checks how it handles projects, drawing
 * trees, batch configurations and window bounds, then calls the services those behaviours rest on
 * directly. MainWindowTests opens forms through Open, which records each one so Dispose can
 * dispose any that are still alive. Its constructor deletes the recent-project registry key, so
 * each fact starts with an empty list. MainWindowRuleTests feeds ProjectService, ProjectUtilities,
 * WorkspaceService and DrawingProvider prepared registry values, temp files and SQLite drawing
 * tables, and compares their results with worked expectations.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Microsoft.Win32;
using PlantBatch.Models;
using PlantBatch.Services;
using Xunit;

namespace PlantBatch.Tests
{
    /// <summary>The main window's project, tree, configuration and window jobs (J6, J7, J10, J11, J17, J18).</summary>
    public class MainWindowTests : IDisposable
    {
        /// <summary>
        /// Registry key under the current user that holds the recent-project list;
        /// MainWindowRuleTests uses the same path, and both classes delete it before reading the
        /// list.
        /// </summary>
        private const string MruKey = @"Software\FenroNor\PlantTools\PlantBatch\MRUProjects";
        /// <summary>
        /// Every form created by Open, kept so Dispose can reach forms that a test left open.
        /// </summary>
        private readonly List<Form> _forms = new();
        /// <summary>
        /// Created with the instance, so it exists before any fact writes batch configurations; it
        /// is disposed after the forms.
        /// </summary>
        private readonly ConfigurationsFileKept _kept = new();

        /// <summary>
        /// xUnit builds a new instance for each fact, so every fact begins with no recent projects.
        /// Passing false keeps DeleteSubKeyTree from throwing when the key is already gone.
        /// </summary>
        public MainWindowTests() => Registry.CurrentUser.DeleteSubKeyTree(MruKey, false);

        public void Dispose()
        {
            // A modeless form that was shown and then closed is already disposed, so only forms
            // that are still alive are disposed here.
            foreach (var form in _forms.Where(f => !f.IsDisposed)) form.Dispose();
            _kept.Dispose();
        }

        private MainForm Open()
        {
            var form = new MainForm();
            // The form is recorded before Show, so Dispose still reaches it if showing or waiting
            // throws.
            _forms.Add(form);
            form.Show();
            Ui.Pump(() => form.Visible, 2000);
            return form;
        }

        /// <summary>
        /// Searches nested controls by Name at any depth. Single throws when no control or more
        /// than one control has the name, and the cast throws on a different type, so a renamed or
        /// retyped control fails the test at once.
        /// </summary>
        private static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        /// <summary>
        /// Flattens a TreeList depth first, each node followed by its descendants; a root Iso
        /// holding Fab, which holds L-1, yields Iso, Fab, L-1.
        /// </summary>
        private static IEnumerable<TreeListNode> All(TreeListNodes nodes) => nodes.SelectMany(n => new[] { n }.Concat(All(n.Nodes)));

        /// <summary>
        /// Joins first-column display texts from the root down with '/'; the leaf P-002.dwg under
        /// PID under P&amp;ID gives "P&amp;ID/PID/P-002.dwg".
        /// </summary>
        private static string Path(TreeListNode node) => node.ParentNode == null ? node.GetDisplayText(0) : Path(node.ParentNode) + "/" + node.GetDisplayText(0);

        /// <summary>
        /// The same depth-first flattening for a WinForms TreeView, which J10 uses to compare node
        /// texts and ticks.
        /// </summary>
        private static IEnumerable<TreeNode> Shown(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Shown(n.Nodes)));

        /// <summary>
        /// Selects the combo item whose Description equals the project path; FindIndex gives -1
        /// when no item matches.
        /// </summary>
        private static void PickProject(ImageComboBoxEdit combo, string projectFile) =>
            combo.SelectedIndex = combo.Properties.Items.Cast<ImageComboBoxItem>().ToList().FindIndex(i => i.Description == projectFile);

        /// <summary>
        /// Clicks the WinForms Button whose Tag is a DevExpress EditorButton carrying the given
        /// string Tag; Single fails when none or several buttons match.
        /// </summary>
        private static void PressEditorButton(ButtonEdit edit, string tag) =>
            Ui.All(edit).OfType<Button>().Single(b => b.Tag is EditorButton { Tag: var t } && (string)t == tag).PerformClick();

        [Fact]
        public void J6_OpenProjectThroughFileDialogBuildsTreesAndRemembersIt()
        {
            // Two categories with two drawings each; the asserts below look for the second drawing
            // of each by its full tree path.
            var project = TestProject.Create("J6", new Dictionary<string, string[]>
            {
                ["ProcessPower.dcf"] = new[] { "P-001", "P-002" },
                ["Iso.dcf"] = new[] { "ISO-1", "ISO-2" }
            }, "VaultDocumentServer");
            var form = Open();
            // Iso is ticked before the project opens, so Iso drawings belong in the tree that
            // opening builds.
            Find<CheckEdit>(form, "chkIso").Checked = true;
            var combo = Find<ImageComboBoxEdit>(form, "cmbProject");

            Ui.WhenOpen(f => f != form, dialog =>
            {
                // The one combo with DropDownStyle.DropDown is the editable one and receives the
                // project path before Open is pressed.
                Ui.All(dialog).OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = project;
                Ui.Press(dialog, "Open");
            });
            // In this fact, choosing index 0 is what brings up the file dialog that the lambda
            // above answers.
            combo.SelectedIndex = 0;

            Assert.Equal(project, new ProjectService().GetRecentProjectPaths().First());
            // The item is found through its Description, which holds the full project path, and
            // must show image 1.
            Assert.Equal(1, combo.Properties.Items.Cast<ImageComboBoxItem>().Single(i => i.Description == project).ImageIndex);
            var paths = All(Find<TreeList>(form, "treeProjects").Nodes).Select(Path).ToList();
            // Paths run category, folder, drawing with its .dwg extension: P-002 sits under
            // P&ID/PID and ISO-2 under Iso/Fab/L-1.
            Assert.Contains("P&ID/PID/P-002.dwg", paths);
            Assert.Contains("Iso/Fab/L-1/ISO-2.dwg", paths);
        }

        [Fact]
        public void J7_PickingRecentProjectOpensItAndMovesItFirst()
        {
            var first = TestProject.Create("J7a", new Dictionary<string, string[]> { ["ProcessPower.dcf"] = new[] { "A-1" } });
            var second = TestProject.Create("J7b", new Dictionary<string, string[]> { ["ProcessPower.dcf"] = new[] { "B-1" } });
            var service = new ProjectService();
            service.AddProjectToRecent(first);
            // Adding second last puts it first, giving the list [second, first].
            service.AddProjectToRecent(second);
            var form = Open();

            // Picking the older entry reopens it and moves it back to the top.
            PickProject(Find<ImageComboBoxEdit>(form, "cmbProject"), first);

            Assert.Equal(new[] { first, second }, service.GetRecentProjectPaths());
            Assert.Contains("P&ID/PID/A-1.dwg", All(Find<TreeList>(form, "treeDrawings").Nodes).Select(Path));
        }

        [Fact]
        public void J10_CategoriesRebuildTreesFolderTicksDrawingsAndFindBoxFilters()
        {
            var project = TestProject.Create("J10", new Dictionary<string, string[]>
            {
                ["ProcessPower.dcf"] = new[] { "P-001", "P-002" },
                ["Ortho.dcf"] = new[] { "O-1", "O-2" }
            });
            new ProjectService().AddProjectToRecent(project);
            var form = Open();
            // The project was added to the recent list above, so PickProject can find it in the
            // combo.
            PickProject(Find<ImageComboBoxEdit>(form, "cmbProject"), project);
            var tree = Find<TreeList>(form, "treeDrawings");

            Find<CheckEdit>(form, "chkOrtho").Checked = true;
            // With Ortho on and P&ID off, exactly two roots remain, 3D and Ortho, in that order.
            Find<CheckEdit>(form, "chkPnid").Checked = false;
            Assert.Equal(new[] { "3D", "Ortho" }, tree.Nodes.Select(n => n.GetDisplayText(0)));

            var view = Ui.All(tree).OfType<TreeView>().Single();
            // Ticks the Ortho folder node, the one with a parent rather than the Ortho root; its
            // leaf drawings O-1.dwg and O-2.dwg become the checked leaves.
            Shown(view.Nodes).Single(n => n.Text == "Ortho" && n.Parent != null).Checked = true;
            Assert.Equal(new[] { "O-1.dwg", "O-2.dwg" }, tree.GetAllCheckedNodes().Where(n => !n.HasChildren).Select(n => n.GetDisplayText(0)));

            // Typing O-2 into the tree's only TextBox leaves the Ortho root, the Ortho folder and
            // O-2.dwg shown; 3D and O-1.dwg drop out.
            Ui.All(tree).OfType<TextBox>().Single().Text = "O-2";
            Assert.Equal(new[] { "Ortho", "Ortho", "O-2.dwg" }, Shown(view.Nodes).Select(n => n.Text));
        }

        [Fact]
        public void J11_BatchConfigurationsAddEditCopyRenameDeleteAndDropDown()
        {
            // Two stored configurations give a known starting point for the drop-down and for
            // Saved.
            BatchConfigurationStorage.SaveConfigurations(new List<BatchConfiguration>
            {
                new() { Name = "Alpha" },
                new() { Name = "Beta" }
            });
            var form = Open();
            var name = Find<ComboBoxEdit>(form, "txtBatchConfigName");
            // Names are read back from storage and sorted, so the asserts do not depend on the
            // stored order.
            List<string> Saved() => BatchConfigurationStorage.LoadConfigurations().Select(c => c.Name).OrderBy(n => n).ToList();

            // The drop-down is filled from storage: Alpha, then Beta.
            PressEditorButton(name, "DropDown");
            Assert.Equal(new[] { "Alpha", "Beta" }, name.Properties.Items.Cast<object>().Select(i => i.ToString()));
            name.SelectedIndex = 0;

            PressEditorButton(name, "Copy");
            // "beta" differs from the existing Beta only in case, and ConfirmEdit stays disabled,
            // so names clash regardless of case.
            name.Text = "beta";
            Assert.False(Ui.All(name).OfType<Button>().Single(b => b.Tag is EditorButton { Tag: "ConfirmEdit" }).Enabled);
            name.Text = "Gamma";
            PressEditorButton(name, "ConfirmEdit");
            // The copy is confirmed as Gamma and then renamed to Delta, so storage holds Alpha,
            // Beta and Delta, and no Gamma.
            PressEditorButton(name, "Rename");
            name.Text = "Delta";
            PressEditorButton(name, "ConfirmEdit");
            Assert.Equal(new[] { "Alpha", "Beta", "Delta" }, Saved());

            // The Edit dialog must open on the current name, Delta; the lambda closes it with OK.
            Ui.WhenOpen(f => f is BatchConfigurationForm, dialog =>
            {
                Assert.Equal("Delta", Find<TextEdit>(dialog, "txtBatchConfigName").Text);
                Ui.Press(dialog, "OK");
            });
            PressEditorButton(name, "Edit");
            // Delete removes Delta; the dialog opened by Add then names a new configuration
            // Epsilon.
            PressEditorButton(name, "Delete");
            Ui.WhenOpen(f => f is BatchConfigurationForm, dialog =>
            {
                Find<TextEdit>(dialog, "txtBatchConfigName").Text = "Epsilon";
                Ui.Press(dialog, "OK");
            });
            PressEditorButton(name, "Add");

            Assert.Equal(new[] { "Alpha", "Beta", "Epsilon" }, Saved());
            // After Add, the name box shows the configuration just created.
            Assert.Equal("Epsilon", name.Text);
        }

        [Fact]
        public void J17_WindowBoundsSavedOnCloseAndRestoredOnOpen()
        {
            var form = Open();
            // The size is 50 by 20 above the minimum, so a restore clamped up to MinimumSize could
            // not match by chance.
            form.Bounds = new Rectangle(37, 41, form.MinimumSize.Width + 50, form.MinimumSize.Height + 20);
            var saved = form.Bounds;
            // Closing stores these bounds, and the next Open must reproduce them exactly.
            form.Close();

            var again = Open();
            Assert.Equal(saved, again.Bounds);
        }

        [Fact]
        public void J18_ExitMenuAndCloseButtonCloseTheWindow()
        {
            var form = Open();
            // Looks through every top-level menu's drop-down for Exit, ignoring the '&' mnemonic
            // marker; Single fails on none or several.
            var exit = form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>())
                .Single(i => i.Text.Replace("&", "") == "Exit");
            exit.PerformClick();
            // Either a disposed form or a hidden one counts as closed.
            Assert.True(form.IsDisposed || !form.Visible);

            var second = Open();
            // The second path to closing: the Close button on a fresh form.
            Ui.Press(second, "Close");
            Assert.True(second.IsDisposed || !second.Visible);
        }
    }

    /// <summary>The rules the main window's jobs rest on: recent list, project type and name, workspace file, drawing rows.</summary>
    public class MainWindowRuleTests
    {
        private const string MruKey = @"Software\FenroNor\PlantTools\PlantBatch\MRUProjects";

        [Fact]
        public void RecentListIsNewestFirstWithoutCaseDuplicatesAndAtMostEight()
        {
            // Starts without the key, so only the adds below are in the list.
            Registry.CurrentUser.DeleteSubKeyTree(MruKey, false);
            var service = new ProjectService();
            for (var i = 0; i < 10; i++) service.AddProjectToRecent($"/p/{i}.xml");
            // Adds /p/0.xml through /p/9.xml, then /P/5.XML, which matches /p/5.xml except in
            // case.
            service.AddProjectToRecent("/P/5.XML");

            // The re-added path comes first in its new casing and the old /p/5.xml is gone. The
            // rest run newest to oldest, cut at eight, so /p/1.xml and /p/0.xml fall off.
            Assert.Equal(new[] { "/P/5.XML", "/p/9.xml", "/p/8.xml", "/p/7.xml", "/p/6.xml", "/p/4.xml", "/p/3.xml", "/p/2.xml" },
                service.GetRecentProjectPaths());
        }

        /// <summary>
        /// Each of the three value names is read. The stored string is split on ';' and empty or
        /// blank parts are dropped, so "/a.xml; ;/b.xml;" gives two paths.
        /// </summary>
        [Theory]
        [InlineData("v20XX")]
        [InlineData("v2025")]
        [InlineData("vOld")]
        public void RecentListReadsCanonicalAndOlderValueNames(string valueName)
        {
            Registry.CurrentUser.DeleteSubKeyTree(MruKey, false);
            using (var key = Registry.CurrentUser.CreateSubKey(MruKey)) key.SetValue(valueName, "/a.xml; ;/b.xml;");

            Assert.Equal(new[] { "/a.xml", "/b.xml" }, new ProjectService().GetRecentProjectPaths());
        }

        /// <summary>
        /// The type comes from DocumentServer.slnk beside Project.xml. The child element's name
        /// selects it, CloudDocumentServiceOld shows the name must match as a whole, and a missing
        /// link file gives Normal.
        /// </summary>
        [Theory]
        [InlineData("<CloudDocumentService Name=\"x\" />", "Cloud")]
        [InlineData("<VaultDocumentServer Name=\"x\" />", "Vault")]
        [InlineData("<CloudDocumentServiceOld Name=\"x\" />", "Normal")]
        [InlineData(null, "Normal")]
        public void ProjectTypeComesFromDocumentServerLink(string? slnk, string expected)
        {
            // A fresh GUID folder for each case keeps one case's link file away from the others.
            var dir = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PlantBatchTests", Guid.NewGuid().ToString("N"))).FullName;
            if (slnk != null) File.WriteAllText(System.IO.Path.Combine(dir, "DocumentServer.slnk"), "<Root>\n" + slnk + "\n</Root>");

            Assert.Equal(expected, ProjectUtilities.GetProjectType(System.IO.Path.Combine(dir, "Project.xml")).ToString());
        }

        /// <summary>
        /// The name is taken trimmed from a ProjectName element, or from a ProjectName attribute. A
        /// blank element or a non-XML file makes TryReadProjectName give null, so the fallback uses
        /// the folder name, "Folder".
        /// </summary>
        [Theory]
        [InlineData("<Project><ProjectName> Alpha </ProjectName></Project>", "Alpha")]
        [InlineData("<Project><Info ProjectName=\"Beta\" /></Project>", "Beta")]
        [InlineData("<Project><ProjectName> </ProjectName></Project>", "Folder")]
        [InlineData("not xml", "Folder")]
        public void ProjectNameFromFileElseFolderName(string content, string expected)
        {
            var dir = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PlantBatchTests", Guid.NewGuid().ToString("N"), "Folder")).FullName;
            var file = System.IO.Path.Combine(dir, "Project.xml");
            File.WriteAllText(file, content);

            Assert.Equal(expected, ProjectUtilities.TryReadProjectName(file) ?? ProjectUtilities.GetFallbackProjectName(file));
        }

        /// <summary>
        /// Location and size from the workspace XML are applied as given, negative coordinates
        /// included, except that a width below MinimumSize (300 by 200) is raised: width 100
        /// becomes 300. A bad location with a negative width, or a file that is not XML, leaves the
        /// bounds at 1,2,333,222.
        /// </summary>
        [Theory]
        [InlineData("@3,X=-20@3,Y=15", "@4,Width=500@3,Height=400", -20, 15, 500, 400)]
        [InlineData("@3,X=10@3,Y=20", "@4,Width=100@3,Height=450", 10, 20, 300, 450)]
        [InlineData("bad", "@4,Width=-500@3,Height=400", 1, 2, 333, 222)]
        [InlineData("<broken", null, 1, 2, 333, 222)]
        public void WorkspaceFileAppliesLocationAndSizeNotBelowMinimum(string location, string? size, int x, int y, int width, int height)
        {
            // LoadWorkspace receives only the form, so the file has to sit at this fixed place
            // under the roaming application data folder.
            var dir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FenroNor", "PlantTools", "General", "WorkspaceManager");
            Directory.CreateDirectory(dir);
            // When size is null, the location string alone becomes the whole file, which gives the
            // unparseable "<broken" case.
            File.WriteAllText(System.IO.Path.Combine(dir, "PT.PlantBatchForm.xml"), size == null ? location
                : $"<workspace><property name=\"location\">{location}</property><property name=\"Size\">{size}</property></workspace>");
            // These starting bounds are what a rejected file must leave untouched.
            using var form = new Form { MinimumSize = new Size(300, 200), Bounds = new Rectangle(1, 2, 333, 222) };

            new WorkspaceService().LoadWorkspace(form);

            Assert.Equal(new Rectangle(x, y, width, height), form.Bounds);
        }

        /// <summary>
        /// The relative path is tried first, joined to the project folder exactly as given
        /// ("/proj/Dwg\\A.dwg"), then Path, then UNC, then the file name joined to the project
        /// folder. A blank relative path counts as missing, and the result is null when every path
        /// field is missing.
        /// </summary>
        [Theory]
        [InlineData("Dwg\\A.dwg", "/x/A.dwg", "//srv/A.dwg", "A.dwg", "/proj/Dwg\\A.dwg")]
        [InlineData(null, "/x/A.dwg", "//srv/A.dwg", "A.dwg", "/x/A.dwg")]
        [InlineData(" ", null, "//srv/A.dwg", "A.dwg", "//srv/A.dwg")]
        [InlineData(null, null, null, "A.dwg", "/proj/A.dwg")]
        [InlineData(null, null, null, null, null)]
        public void DrawingFullPathTriesRelativeThenPathThenUncThenFileName(string? relative, string? path, string? unc, string? fileName, string? expected)
        {
            // Only the path fields vary; null! merely silences nullable warnings for the fields
            // under test.
            var record = new DrawingRecord("g", null!, DrawingType.Drawing, "A", path!, relative!, unc!, fileName!, "A");

            Assert.Equal(expected, new DrawingProvider().GetDrawingFullPath(record, "/proj"));
        }

        /// <summary>
        /// LoadDrawingRecords throws InvalidOperationException with a resource text: an empty table
        /// gives the no-rows message, and a table holding only an 'Other' row and a NULL-guid row
        /// gives the missing-values message.
        /// </summary>
        [Theory]
        [InlineData(new string[0], "PB_ErrorPnPDrawingsNoRows")]
        [InlineData(new[] { "'Other', 'g1'", "'Dwg', NULL" }, "PB_ErrorPnPDrawingsMissingValues")]
        public void DrawingRowsWithoutUsableEntriesAreRejected(string[] rows, string message)
        {
            var dcf = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dcf");
            using (var connection = new System.Data.SQLite.SQLiteConnection($"Data Source={dcf}"))
            {
                connection.Open();
                using var command = connection.CreateCommand();
                // Only PnPType and PnPDrawingGuid get values; each case string is pasted in as the
                // VALUES list, and every other column stays NULL.
                command.CommandText = "CREATE TABLE PnPDrawings (PnPDrawingGuid TEXT, PnPParentGuid TEXT, PnPType TEXT, [Dwg Name] TEXT, Title TEXT, [Path] TEXT, PnPRelativePath TEXT, PnPUnc TEXT);"
                    + string.Concat(rows.Select(r => $"INSERT INTO PnPDrawings (PnPType, PnPDrawingGuid) VALUES ({r});"));
                command.ExecuteNonQuery();
            }

            var error = Assert.Throws<InvalidOperationException>(() => new DrawingProvider().LoadDrawingRecords(dcf));
            // The expected text is read by reflection from the static resource property named in
            // the case.
            Assert.Equal(typeof(FenroNor.PlantToolResources.Resources.PlantToolsResources).GetProperty(message)!.GetValue(null), error.Message);
        }

        [Fact]
        public void DrawingNamesAndSortKeysPreferNodeDisplayThenRelativePath()
        {
            var dcf = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dcf");
            using (var connection = new System.Data.SQLite.SQLiteConnection($"Data Source={dcf}"))
            {
                connection.Open();
                using var command = connection.CreateCommand();
                // The display name prefers PlantTools_PPM_NodeDisplay, treating '' as missing,
                // then the relative path's file name without extension, then Dwg Name. The sort
                // key is the node display, else the relative path, else Dwg Name. Type 'dwg' still
                // matches, and records come back in sort-key order: C.dwg, Dwg/Bee.dwg, Shown.
                command.CommandText = "CREATE TABLE PnPDrawings (PnPDrawingGuid TEXT, PnPParentGuid TEXT, PnPType TEXT, [Dwg Name] TEXT, Title TEXT, [Path] TEXT, PnPRelativePath TEXT, PnPUnc TEXT, PlantTools_PPM_NodeDisplay TEXT);"
                    + "INSERT INTO PnPDrawings VALUES ('a', NULL, 'Dwg', 'A.dwg', 'T', NULL, 'Dwg/Zed.dwg', NULL, 'Shown');"
                    + "INSERT INTO PnPDrawings VALUES ('b', NULL, 'dwg', 'B.dwg', 'T', NULL, 'Dwg/Bee.dwg', NULL, '');"
                    + "INSERT INTO PnPDrawings VALUES ('c', NULL, 'Dwg', 'C.dwg', 'T', NULL, NULL, NULL, NULL);";
                command.ExecuteNonQuery();
            }

            var records = new DrawingProvider().LoadDrawingRecords(dcf);

            Assert.Equal(new[] { "C.dwg|C.dwg", "Bee|Dwg/Bee.dwg", "Shown|Shown" }, records.Select(r => r.DisplayName + "|" + r.SortKey));
        }
    }
}
