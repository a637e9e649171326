/*
 * Drives the batch configuration dialog through its named controls and context-menu items, and
 * checks what `BatchConfigurationStorage` holds afterwards. Each dialog test opens the form
 * modally through `ShowAndAct`, whose act runs once the form is open. Message boxes are answered
 * by `Ui.WhenOpen` watchers armed just before the step that raises them, and each answer appends
 * the box's first label to `_messages` in the order the boxes appear. The storage round trip
 * writes the configurations and the static `NoCompletionDialog` flag together, and checks that a
 * load restores both.
 */
using System.Reflection;
using FenroNor.PlantToolResources.Resources;
using PlantBatch.Models;
using PlantBatch.Services;
using Xunit;

namespace PlantBatch.Tests
{
    /// <summary>J12 (batch configuration dialog) and the storage and validation rules it rests on.</summary>
    public class ConfigurationDialogTests : IDisposable
    {
        private readonly ConfigurationsFileKept _kept = new();
        /// <summary>
        /// Captured when the instance is built and put back in `Dispose`; xUnit builds a fresh
        /// instance for each test, so each test restores the value it started with.
        /// </summary>
        private readonly bool _savedNoCompletionDialog = BatchConfigurationStorage.NoCompletionDialog;
        /// <summary>
        /// Filled only by the handlers that `Answer` arms, so its order is the order in which
        /// message boxes opened.
        /// </summary>
        private readonly List<string> _messages = new();

        public void Dispose()
        {
            BatchConfigurationStorage.NoCompletionDialog = _savedNoCompletionDialog;
            _kept.Dispose();
        }

        [Fact]
        public void J12_Dialog_AddsUpdatesDeletesAndReordersSteps_ReportsBadDescriptions_AndSaves()
        {
            // The GUID suffix keeps the name unique among stored configurations, so `Single` below
            // matches only this test's entry.
            var name = "J12 " + Guid.NewGuid().ToString("N");
            var result = DialogResult.None;
            ShowAndAct(new BatchConfigurationForm(), f =>
            {
                Edit(f, "txtBatchConfigName", name);
                AddStep(f, "", "");                              // empty description
                AddStep(f, "Alpha", "/bin/true");
                AddStep(f, "Beta", "/bin/echo");
                AddStep(f, "Gamma", "/bin/ls");
                AddStep(f, "alpha", "/bin/false");               // duplicate, ignoring case
                var list = (ListBox)Find(f, "listBatch");
                using (Answer("No"))                              // discard the unsaved "alpha" edits
                    list.SelectedItem = "Beta";
                // Beta is now selected, so Update rewrites only its description, and its
                // executable stays /bin/echo.
                Edit(f, "txtDescription", "Beta 2");
                MenuItem(f, "grpExecutable", "menuUpdate").PerformClick();
                list.SelectedItem = "Alpha";
                MenuItem(f, "listBatch", "menuDeleteFromBatch").PerformClick();
                DropOn(list, "Gamma", 0);                         // drag Gamma onto Beta 2
                Ui.Press(f, "OK");
                result = f.DialogResult;
            });

            Assert.Equal(DialogResult.OK, result);
            // Alpha, Beta and Gamma open no box, so their armed answers record nothing. The empty
            // step gives the first message, "alpha" gives the second, and the switch to Beta with
            // unsaved edits gives the third.
            Assert.Equal(new[] { PlantToolsResources.Msg_MissingDescription_MainInstruction, PlantToolsResources.Msg_ExistingDescription_MainInstruction, PlantToolsResources.Msg_UnsavedData_MainInstruction }, _messages);
            var saved = BatchConfigurationStorage.LoadConfigurations().Single(c => c.Name == name);
            // Trace: Alpha, Beta 2 and Gamma remain after the delete, and the drop moves Gamma
            // ahead of Beta 2.
            Assert.Equal(new[] { "Gamma|/bin/ls", "Beta 2|/bin/echo" }, saved.Steps.Select(s => s.Description + "|" + s.Executable));
        }

        [Fact]
        public void PendingStepEdits_SavedOnSwitchKeepTheClickedStepSelected_AndGoWithADeletedStep()
        {
            var name = "J12 pending " + Guid.NewGuid().ToString("N");
            object? selectedAfterSwitch = null;
            string? shownAfterSwitch = null;
            ShowAndAct(new BatchConfigurationForm(), f =>
            {
                Edit(f, "txtBatchConfigName", name);
                AddStep(f, "Alpha", "/bin/true");
                AddStep(f, "Beta", "/bin/echo");
                var list = (ListBox)Find(f, "listBatch");
                MenuItem(f, "listBatch", "menuDeleteFromBatch").PerformClick();   // Beta, the step the editors show
                Edit(f, "txtDescription", "Delta");                             // a new step, not yet added
                using (Answer("Yes"))
                    list.SelectedItem = "Alpha";
                selectedAfterSwitch = list.SelectedItem;
                shownAfterSwitch = Find(f, "txtDescription").Text;
                Edit(f, "txtExecutable", "/bin/false");                         // edit Alpha, then delete it
                MenuItem(f, "listBatch", "menuDeleteFromBatch").PerformClick();
                Ui.Press(f, "OK");
            });

            // Answering the prompt must leave the clicked item selected, and its own values in the
            // editors.
            Assert.Equal("Alpha", selectedAfterSwitch);
            Assert.Equal("Alpha", shownAfterSwitch);
            var saved = BatchConfigurationStorage.LoadConfigurations().Single(c => c.Name == name);
            // Alpha goes with its unsaved /bin/false, so only Delta is stored.
            Assert.Equal(new[] { "Delta|/bin/echo" }, saved.Steps.Select(s => s.Description + "|" + s.Executable));
        }

        [Fact]
        public void DuplicateConfigurationName_IsRefusedWithItsMessage_AndNothingIsSaved()
        {
            var existing = "J12 dup " + Guid.NewGuid().ToString("N");
            // Seeds storage with exactly one configuration, so the final assertion can detect any
            // extra save.
            BatchConfigurationStorage.SaveConfigurations(new[] { new BatchConfiguration { Name = existing } });
            var okEnabled = true;
            var keptOpen = false;
            ShowAndAct(new BatchConfigurationForm(), f =>
            {
                // Upper case shows that the name clash is found without regard to case.
                Edit(f, "txtBatchConfigName", existing.ToUpperInvariant());
                AddStep(f, "Step", "/bin/true");
                // Read before any close attempt, while the clashing name and a valid step are in
                // place.
                okEnabled = Find(f, "btnOk").Enabled;
                using (Answer("Yes"))                             // save the changes?
                using (Answer("OK", q => Texts(q).Contains(PlantToolsResources.Msg_DuplicateBatchConfigName_MainInstruction)))
                    Ui.Press(f, "Cancel");
                // Still visible means the refused save kept the dialog open instead of closing it.
                keptOpen = f.Visible;
                // No discards the changes, so this Cancel closes the dialog without saving.
                using (Answer("No"))
                    Ui.Press(f, "Cancel");
            });

            Assert.False(okEnabled);
            Assert.True(keptOpen);
            Assert.Contains(PlantToolsResources.Msg_DuplicateBatchConfigName_MainInstruction, _messages);
            // Only the seeded name remains, so the refused save wrote nothing.
            Assert.Equal(new[] { existing }, BatchConfigurationStorage.LoadConfigurations().Select(c => c.Name));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Storage_SaveThenLoad_KeepsEveryFieldAndTheCompletionFlag(bool noCompletionDialog)
        {
            // Every flag is set and both scripts are filled, so a field lost on save or load
            // changes the `Describe` string.
            var configuration = new BatchConfiguration
            {
                Name = "Round trip", RemoveBatchFile = true, KillExecutableWithDelay = true, KillDelaySeconds = 42,
                DismissVaultUndoCheckoutDialog = true, ShowDialogBeforeExecutingScript = true,
                Steps =
                {
                    new BatchStep { Description = "One", Executable = "/bin/a", Arguments = "-x \"[FileName]\"", ExecuteSeparately = true, RunInHiddenMode = false, PreScript = "pre\r\nline", ExecScript = "exec", PostScript = "post" },
                    new BatchStep { Description = "Two", Executable = "/bin/b" }
                }
            };
            BatchConfigurationStorage.NoCompletionDialog = noCompletionDialog;
            BatchConfigurationStorage.SaveConfigurations(new[] { configuration });
            // Flipped after saving, so the check below passes only if loading reads the flag back
            // from the file.
            BatchConfigurationStorage.NoCompletionDialog = !noCompletionDialog;

            var loaded = BatchConfigurationStorage.LoadConfigurations().Single();

            Assert.Equal(noCompletionDialog, BatchConfigurationStorage.NoCompletionDialog);
            Assert.Equal(Describe(configuration), Describe(loaded));
        }

        /// <summary>
        /// Joins each field with ";", with booleans as True or False. `PreScript` loses its
        /// carriage returns, so a stored "pre\r\nline" that comes back as "pre\nline" still
        /// compares equal.
        /// </summary>
        private static string Describe(BatchConfiguration c) =>
            string.Join(";", new object[] { c.Name, c.RemoveBatchFile, c.KillExecutableWithDelay, c.KillDelaySeconds, c.DismissVaultUndoCheckoutDialog, c.ShowDialogBeforeExecutingScript }
                .Concat(c.Steps.SelectMany(s => new object[] { s.Description, s.Executable, s.Arguments, s.ExecuteSeparately, s.RunInHiddenMode, s.PreScript.Replace("\r", ""), s.ExecScript, s.PostScript })));

        /// <summary>Shows the dialog and acts on it once open; a failing act disposes it so the test ends.</summary>
        private static void ShowAndAct(Form dialog, Action<Form> act)
        {
            // Set inside the callback and rethrown only after `ShowDialog` returns, so an
            // assertion inside the act does not stop the modal loop.
            Exception? error = null;
            using (dialog)
            using (Ui.WhenOpen(f => f == dialog, f =>
            {
                // Disposing the dialog ends `ShowDialog`; without that, a failed act would leave
                // the test waiting on the modal form.
                try { act(f); }
                catch (Exception ex) { error = ex; dialog.Dispose(); }
            }))
                dialog.ShowDialog();
            // The wrapped exception keeps the failure from the act as its inner exception.
            if (error != null) throw new InvalidOperationException("Acting on the dialog failed.", error);
        }

        /// <summary>Fills the step editors and picks "Add to Batch", answering any message with OK.</summary>
        private void AddStep(Form f, string description, string executable)
        {
            Edit(f, "txtDescription", description);
            Edit(f, "txtExecutable", executable);
            // Armed before the click and disposed on return, so it can only answer a box that the
            // Add opens.
            using var message = Answer("OK");
            MenuItem(f, "grpExecutable", "menuAddToBatch").PerformClick();
        }

        /// <summary>Answers the next message box with the button, noting its main instruction.</summary>
        private Timer Answer(string button, Func<Form, bool>? match = null) => Ui.WhenOpen(f => f.GetType() == typeof(Form) && (match?.Invoke(f) ?? true), f =>
        {
            // The first `Label` is what gets recorded. Only windows whose type is exactly `Form`
            // match, so the derived `BatchConfigurationForm` is never answered.
            _messages.Add(Ui.All(f).OfType<Label>().First().Text);
            Ui.Press(f, button);
        });

        /// <summary>
        /// Joins every label's text with newlines, for `match` predicates that look for one
        /// message.
        /// </summary>
        private static string Texts(Form f) => string.Join("\n", Ui.All(f).OfType<Label>().Select(l => l.Text));

        /// <summary>
        /// `First` throws when no control has the name, which fails the act through `ShowAndAct`.
        /// </summary>
        private static Control Find(Form f, string name) => Ui.All(f).First(c => c.Name == name);

        private static void Edit(Form f, string name, string text) => Find(f, name).Text = text;

        /// <summary>
        /// `Items[item]` looks the item up by its `Name`, and gives null when the menu has none by
        /// that name.
        /// </summary>
        private static ToolStripItem MenuItem(Form f, string owner, string item) => Find(f, owner).ContextMenuStrip.Items[item];

        /// <summary>Drops the item on the item at targetIndex, as a mouse drag ends there.</summary>
        private static void DropOn(ListBox list, string item, int targetIndex)
        {
            // A point 2 pixels inside the target item's rectangle, converted to screen coordinates
            // because `DragEventArgs` carries a screen position.
            var at = list.PointToScreen(Point.Add(list.GetItemRectangle(targetIndex).Location, new Size(2, 2)));
            var drop = new DragEventArgs(new DataObject(item), 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.Move);
            // `OnDragDrop` is protected, so it is reached by reflection. The call dispatches
            // virtually and raises the list's `DragDrop` handlers as a real drop would.
            typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(list, new object[] { drop });
        }
    }
}
