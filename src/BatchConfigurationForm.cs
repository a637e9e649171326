/*
 * Edits one batch configuration in a modal dialog: an ordered list of steps, each with a
 * description, executable, arguments, two flags and three scripts, plus configuration-wide
 * options. OnLoad reads every stored configuration and, when a name was passed in, clones that
 * configuration's steps into a case-insensitive dictionary keyed by description, while the list
 * box holds the descriptions in run order. The left-hand editors show one step at a time, and two
 * flags separate editor changes not yet written to the dictionary from changes to the
 * configuration itself. Switching steps, OK and closing first commit pending editor changes, then
 * TrySaveConfiguration rebuilds the step list in list order and writes the whole set of
 * configurations back through storage. Several guard flags mute event handlers while the code
 * itself changes controls.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using log4net;
using PlantBatch.Models;
using PlantBatch.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenroNor.PlantToolLogger;
using FenroNor.PlantToolsCommon;
using FenroNor.PlantToolResources.Resources;

namespace PlantBatch
{
    /// <summary>
    /// Shows a help button in the caption (HelpButton is set in InitializeComponent) and is meant
    /// to be shown as a dialog, since OK and Cancel work through DialogResult.
    /// </summary>
    public class BatchConfigurationForm : XtraFormWithHelpButton
    {
        /// <summary>
        /// Calls LogHelper.Log() on each access rather than keeping a logger in a field.
        /// </summary>
        private static ILog Log => LogHelper.Log();
        private readonly string _configurationName;
        /// <summary>
        /// True when a non-blank name was passed to the constructor; edit mode locks the name box
        /// and turns off the uniqueness highlight.
        /// </summary>
        private readonly bool _isEditMode;
        /// <summary>
        /// The object inside _allConfigurations that this dialog edits, compared by reference when
        /// saving; it stays null for a new configuration until its first save.
        /// </summary>
        private PlantBatch.Models.BatchConfiguration _activeConfiguration;
        /// <summary>
        /// Working copies of the steps, keyed case-insensitively, so "Step A" and "step a" cannot
        /// both exist; this holds no order, because listBatch's item order is what gets saved.
        /// </summary>
        private readonly Dictionary<string, PlantBatch.Models.BatchStep> _batchSteps =
            new Dictionary<string, PlantBatch.Models.BatchStep>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Every stored configuration; a save writes this whole list, not just the edited entry.
        /// </summary>
        private List<PlantBatch.Models.BatchConfiguration> _allConfigurations = new List<PlantBatch.Models.BatchConfiguration>();
        /// <summary>
        /// Set by configuration-level changes (options, name, adding, updating, deleting or moving
        /// steps); while it is false, TrySaveConfiguration writes nothing.
        /// </summary>
        private bool _isDirty;
        /// <summary>
        /// True only inside OnLoad, so the control values that LoadConfiguration sets do not count
        /// as user edits.
        /// </summary>
        private bool _isInitializing;
        /// <summary>
        /// Set when a step editor changes after the last load or save into the dictionary; cleared
        /// by ResetEditorDirtyTracking and when the loaded step is deleted.
        /// </summary>
        private bool _hasPendingEditorChanges;
        /// <summary>
        /// Mutes MarkEditorsDirty while LoadStepIntoEditors fills the editors.
        /// </summary>
        private bool _isLoadingEditors;
        /// <summary>
        /// Mutes OnBatchSelectionChanged while the code sets SelectedItem itself, which would
        /// otherwise prompt again or reload the editors.
        /// </summary>
        private bool _isChangingSelection;
        /// <summary>
        /// Description of the step last loaded or saved into the editors; when it is null or no
        /// longer a key, pending edits are saved as a new step.
        /// </summary>
        private string? _currentLoadedDescription;
        /// <summary>
        /// Captured after InitializeComponent so the red duplicate-name highlight can be undone.
        /// </summary>
        private Color _defaultBatchConfigNameBackColor;
        private Point _batchDragStart;
        /// <summary>
        /// Index of the item pressed with the left button, or -1 when no drag can start.
        /// </summary>
        private int _batchDragIndex = -1;

        /// <summary>
        /// Owns the two context menus, which are released in Dispose.
        /// </summary>
        private IContainer components;
        private TableLayoutPanel layoutRoot;
        private LabelControl lblBatchConfigName;
        private TextEdit txtBatchConfigName;
        private SplitContainer splitMain;
        private TableLayoutPanel layoutLeft;
        private TableLayoutPanel layoutRight;
        private GroupControl grpExecutable;
        private GroupControl grpScripts;
        private GroupControl grpBatch;
        private GroupControl grpVariables;
        private GroupControl grpBatchFileOptions;
        private TextEdit txtDescription;
        private ButtonEdit txtExecutable;
        private TextEdit txtArguments;
        private CheckEdit chkExecuteSeparately;
        private CheckEdit chkRunInHiddenMode;
        private CheckEdit chkRemoveBatchFile;
        private CheckEdit chkKillWithDelay;
        private LabelControl lblKillDelay;
        private SpinEdit spnKillDelay;
        private CheckEdit chkDismissVaultUndoCheckoutDialog;
        private CheckEdit chkShowDialogBeforeExecutingScript;
        private MemoEdit memoPreScript;
        private MemoEdit memoExecScript;
        private MemoEdit memoPostScript;
        private ListBoxControl listBatch;
        private XtraTabControl tabReference;
        private XtraTabPage tabPageVariables;
        private XtraTabPage tabPageArguments;
        private MemoEdit memoVariables;
        private MemoEdit memoArguments;
        private SimpleButton btnOk;
        private SimpleButton btnCancel;
        private TableLayoutPanel layoutScripts;
        private ContextMenuStrip menuExecutable;
        private ToolStripMenuItem menuAddToBatch;
        private ToolStripMenuItem menuUpdate;
        private ContextMenuStrip menuBatch;
        private ToolStripMenuItem menuDeleteFromBatch;
        private LabelControl lblDescription;
        private LabelControl lblExecutable;
        private LabelControl lblArguments;
        private LabelControl lblPreScript;
        private LabelControl lblExecScript;
        private LabelControl lblPostScript;
        private FlowLayoutPanel flowButtons;

        /// <summary>
        /// The steps run in a fixed order: controls must exist before Localize sets their texts,
        /// the name box color is read after layout, and handlers are attached last, so the values
        /// InitializeComponent sets (such as the kill delay of 10) mark nothing dirty.
        /// </summary>
        public BatchConfigurationForm(string configurationName = null)
        {
            _configurationName = configurationName;
            _isEditMode = !string.IsNullOrWhiteSpace(configurationName);
            InitializeComponent();
            Localize();
            _defaultBatchConfigNameBackColor = txtBatchConfigName.BackColor;
            // In the designer the resource icon is not loaded.
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
                this.Icon = FenroNor.PlantToolResources.Resources.PlantToolsResources.ApplicationIconPET;
            RegisterEventHandlers();
        }

        /// <summary>
        /// Replaces the English texts set in InitializeComponent with resource strings, including
        /// the contents of the two read-only reference memos.
        /// </summary>
        private void Localize()
        {
            Text = PlantToolsResources.PB_BatchConfigFormTitle;
            lblBatchConfigName.Text = PlantToolsResources.PB_BatchConfigurationName;
            grpExecutable.Text = PlantToolsResources.PB_ExecArgOpt;
            menuAddToBatch.Text = PlantToolsResources.PB_ContextMenuAddToBatch;
            menuUpdate.Text = PlantToolsResources.Update;
            lblDescription.Text = PlantToolsResources.DescriptionText;
            lblExecutable.Text = PlantToolsResources.PB_Executable;
            chkExecuteSeparately.Properties.Caption = PlantToolsResources.PB_ExecuteSeparately;
            chkRunInHiddenMode.Properties.Caption = PlantToolsResources.PB_RunInHiddenMode;
            lblArguments.Text = PlantToolsResources.PB_Arguments;
            grpScripts.Text = PlantToolsResources.PB_Scripts;
            lblPreScript.Text = PlantToolsResources.PB_PreScripts;
            lblExecScript.Text = PlantToolsResources.PB_ExecScript;
            lblPostScript.Text = PlantToolsResources.PB_PostScripts;
            grpBatch.Text = PlantToolsResources.PB_Batch;
            menuDeleteFromBatch.Text = PlantToolsResources.PB_ContextMenuDeleteFromBatch;
            grpVariables.Text = PlantToolsResources.PB_Reference;
            tabPageVariables.Text = PlantToolsResources.PB_Variables;
            memoVariables.Text = PlantToolsResources.PB_VariablesText;
            tabPageArguments.Text = PlantToolsResources.PB_CommonArguments;
            memoArguments.Text = PlantToolsResources.PB_CommonArgumentsText;
            grpBatchFileOptions.Text = PlantToolsResources.PB_BatchFileOptions;
            chkRemoveBatchFile.Properties.Caption = PlantToolsResources.PB_RemoveBatchFile;
            chkKillWithDelay.Properties.Caption = PlantToolsResources.PB_KillExecutableWithDelay;
            lblKillDelay.Text = PlantToolsResources.PB_KillDelaySeconds;
            chkDismissVaultUndoCheckoutDialog.Properties.Caption = PlantToolsResources.PB_DismissVaultUndoCheckoutDialog;
            chkShowDialogBeforeExecutingScript.Properties.Caption = PlantToolsResources.PB_ShowDialogBeforeExecutingScript;
            btnOk.Text = PlantToolsResources.OK;
            btnCancel.Text = PlantToolsResources.Cancel;
        }


        /// <summary>
        /// The name box text as typed, not trimmed.
        /// </summary>
        internal string CurrentConfigurationName => txtBatchConfigName.Text;

        /// <summary>
        /// base.OnLoad runs before _isInitializing is set, so handlers on the Load event run
        /// outside the initializing guard.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            _isInitializing = true;
            Log.Info($"Loading batch configuration form. EditMode={_isEditMode}, ConfigurationName='{_configurationName ?? "<new>"}'.");
            // Configurations are reread from storage each time the form loads, so the duplicate
            // check sees what is currently saved.
            _allConfigurations = BatchConfigurationStorage.LoadConfigurations();

            if (!string.IsNullOrWhiteSpace(_configurationName))
            {
                // When the name is not found, the form stays empty but remains in edit mode with
                // the name box locked.
                LoadConfiguration(_configurationName);
            }

            if (_isEditMode)
            {
                txtBatchConfigName.Enabled = false;
            }
            else
            {
                // For a new configuration the name is still blank here, which counts as unique, so
                // the box keeps its default color.
                UpdateBatchConfigNameValidationState();
            }

            // OK starts enabled in both modes; only a duplicate name in new mode disables it
            // later.
            btnOk.Enabled = true;
            _isInitializing = false;
        }

        /// <summary>
        /// Step fields report to MarkEditorsDirty and configuration options to MarkDirty; the
        /// kill-delay and vault options sit in the executable group but belong to the
        /// configuration.
        /// </summary>
        private void RegisterEventHandlers()
        {
            menuAddToBatch.Click += OnAddToBatchClick;
            menuUpdate.Click += OnUpdateClick;
            menuDeleteFromBatch.Click += OnDeleteClick;
            // A double-click reloads the selected step without the unsaved-changes prompt, and the
            // reload clears the pending-edit flag.
            listBatch.DoubleClick += (_, _) => LoadSelectedStepForEdit();
            listBatch.SelectedIndexChanged += OnBatchSelectionChanged;
            listBatch.AllowDrop = true;
            listBatch.MouseDown += OnBatchListMouseDown;
            listBatch.MouseMove += OnBatchListMouseMove;
            listBatch.DragOver += OnBatchListDragOver;
            listBatch.DragDrop += OnBatchListDragDrop;
            btnOk.Click += OnOkClick;
            txtBatchConfigName.EditValueChanged += OnBatchConfigNameChanged;
            txtDescription.EditValueChanged += (_, _) => MarkEditorsDirty();
            txtExecutable.EditValueChanged += (_, _) => MarkEditorsDirty();
            txtExecutable.ButtonClick += OnExecutableButtonClick;
            txtArguments.EditValueChanged += (_, _) => MarkEditorsDirty();
            chkExecuteSeparately.CheckedChanged += (_, _) => MarkEditorsDirty();
            chkRunInHiddenMode.CheckedChanged += (_, _) => MarkEditorsDirty();
            chkRemoveBatchFile.CheckedChanged += (_, _) => MarkDirty();
            // The delay value only applies when kill-with-delay is checked, so its editor follows
            // the checkbox from the start.
            chkKillWithDelay.CheckedChanged += (_, _) => { spnKillDelay.Enabled = chkKillWithDelay.Checked; MarkDirty(); };
            spnKillDelay.Enabled = chkKillWithDelay.Checked;
            spnKillDelay.EditValueChanged += (_, _) => MarkDirty();
            chkDismissVaultUndoCheckoutDialog.CheckedChanged += (_, _) => MarkDirty();
            chkShowDialogBeforeExecutingScript.CheckedChanged += (_, _) => MarkDirty();
            memoPreScript.EditValueChanged += (_, _) => MarkEditorsDirty();
            memoExecScript.EditValueChanged += (_, _) => MarkEditorsDirty();
            memoPostScript.EditValueChanged += (_, _) => MarkEditorsDirty();
            // Cancel only closes, so OnFormClosing handles the unsaved-changes prompt.
            btnCancel.Click += (_, _) => Close();
        }

        /// <summary>
        /// Ignored while OnLoad fills in the stored name.
        /// </summary>
        private void OnBatchConfigNameChanged(object sender, EventArgs e)
        {
            if (_isInitializing)
                return;

            MarkDirty();
            UpdateBatchConfigNameValidationState();
        }

        #region batch steps

        /// <summary>
        /// Case-insensitive lookup; each step is cloned, so the stored configuration is not touched
        /// until TrySaveConfiguration copies the new step list over it.
        /// </summary>
        private void LoadConfiguration(string configurationName)
        {
            var config = _allConfigurations.FirstOrDefault(c =>
                string.Equals(c.Name, configurationName, StringComparison.OrdinalIgnoreCase));

            if (config == null)
            {
                Log.Warn($"Batch configuration '{configurationName}' not found.");
                return;
            }

            Log.Info($"Loading batch configuration '{configurationName}'.");
            txtBatchConfigName.Text = config.Name;
            _activeConfiguration = config;

            _batchSteps.Clear();
            listBatch.Items.Clear();
            // These assignments raise CheckedChanged and EditValueChanged, but MarkDirty returns
            // early because OnLoad has set _isInitializing.
            chkRemoveBatchFile.Checked   = config.RemoveBatchFile;
            chkKillWithDelay.Checked     = config.KillExecutableWithDelay;
            spnKillDelay.Value           = config.KillDelaySeconds;
            spnKillDelay.Enabled         = config.KillExecutableWithDelay;
            chkDismissVaultUndoCheckoutDialog.Checked    = config.DismissVaultUndoCheckoutDialog;
            chkShowDialogBeforeExecutingScript.Checked   = config.ShowDialogBeforeExecutingScript;

            foreach (var step in config.Steps)
            {
                _batchSteps[step.Description] = step.Clone();
                listBatch.Items.Add(step.Description);
            }

            // The first step is selected and shown; OnBatchSelectionChanged skips this selection
            // because _isInitializing is still set.
            if (config.Steps.Count > 0)
            {
                var first = config.Steps[0];
                if (_batchSteps.TryGetValue(first.Description, out var firstStep))
                {
                    listBatch.SelectedItem = first.Description;
                    LoadStepIntoEditors(firstStep);
                }
            }

            // Cleared last, so nothing set during loading counts as a change.
            _isDirty = false;
        }

        private void OnAddToBatchClick(object sender, EventArgs e)
        {
            TryAddStepFromEditors();
        }

        /// <summary>
        /// Nothing happens when no item is selected or its description has no entry in the
        /// dictionary.
        /// </summary>
        private void LoadSelectedStepForEdit()
        {
            var selected = listBatch.SelectedItem as string;
            if (string.IsNullOrEmpty(selected))
                return;

            if (_batchSteps.TryGetValue(selected, out var step))
                LoadStepIntoEditors(step);
        }

        /// <summary>
        /// Writes the editors into the selected item, not necessarily the step last loaded; a
        /// failure is reported by the dialogs in SaveEditorChangesForDescription.
        /// </summary>
        private void OnUpdateClick(object sender, EventArgs e)
        {
            var selected = listBatch.SelectedItem as string;
            if (string.IsNullOrEmpty(selected))
                return;

            SaveEditorChangesForDescription(selected);
        }

        private void Modify(object sender, EventArgs e)
        {
            OnUpdateClick(sender, e);
        }

        /// <summary>
        /// The dictionary removal decides whether anything happens; the list item is removed only
        /// when a step was found.
        /// </summary>
        private void OnDeleteClick(object sender, EventArgs e)
        {
            string selected = listBatch.SelectedItem as string;
            if (string.IsNullOrEmpty(selected))
                return;

            if (_batchSteps.Remove(selected))
            {
                // Pending edits of the deleted step go with it, so OK does not add it back.
                if (string.Equals(selected, _currentLoadedDescription, StringComparison.OrdinalIgnoreCase))
                    _hasPendingEditorChanges = false;
                listBatch.Items.Remove(selected);
                Log.Info($"Removed batch step '{selected}'.");
                MarkDirty();
            }
        }

        /// <summary>
        /// _isLoadingEditors is set before any editor changes, so the EditValueChanged handlers do
        /// not flag the loaded values as pending edits; tracking is then reset to this step.
        /// </summary>
        private void LoadStepIntoEditors(BatchStep step)
        {
            _isLoadingEditors = true;
            txtDescription.Text      = step.Description;
            txtExecutable.Text       = step.Executable;
            txtArguments.Text        = step.Arguments;
            chkExecuteSeparately.Checked = step.ExecuteSeparately;
            chkRunInHiddenMode.Checked   = step.RunInHiddenMode;
            // Normalize line endings so CR-only or mixed line endings display as proper
            // multiline text using the platform-standard line separator.
            memoPreScript.Text  = NormalizeLineEndings(step.PreScript);
            memoExecScript.Text = NormalizeLineEndings(step.ExecScript);
            memoPostScript.Text = NormalizeLineEndings(step.PostScript);
            _isLoadingEditors = false;
            ResetEditorDirtyTracking(step);
        }

        /// <summary>
        /// Normalises any combination of CRLF, CR, and LF line endings to the
        /// platform-standard <see cref="Environment.NewLine"/>.
        /// This ensures correct multiline display for values that were stored
        /// with line separators from other platforms or older saves.
        /// </summary>
        private static string NormalizeLineEndings(string value)
        {
            // CRLF is replaced first, or each CRLF would become two line feeds and an empty line.
            // For example, "a\r\nb\rc\nd" becomes "a\nb\nc\nd" and then, with a CRLF newline,
            // "a\r\nb\r\nc\r\nd". Null or empty input gives an empty string.
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            return value
                .Replace("\r\n", "\n")
                .Replace("\r",  "\n")
                .Replace("\n",  Environment.NewLine);
        }

        /// <summary>
        /// The description comes in already trimmed; every other field is copied as it stands in
        /// its editor.
        /// </summary>
        private BatchStep CreateStepFromInputs(string description)
        {
            return new BatchStep
            {
                Description     = description,
                Executable      = txtExecutable.Text,
                Arguments       = txtArguments.Text,
                ExecuteSeparately = chkExecuteSeparately.Checked,
                RunInHiddenMode   = chkRunInHiddenMode.Checked,
                PreScript       = memoPreScript.Text,
                ExecScript      = memoExecScript.Text,
                PostScript      = memoPostScript.Text,
            };
        }

        /// <summary>
        /// Case-insensitive through the dictionary's comparer.
        /// </summary>
        private bool DescriptionExists(string description)
        {
            return _batchSteps.ContainsKey(description);
        }

        /// <summary>
        /// Ignored during OnLoad; otherwise OK is enabled and the name check runs again, which
        /// disables OK again if the name is a duplicate.
        /// </summary>
        private void MarkDirty()
        {
            if (_isInitializing)
                return;

            _isDirty = true;
            btnOk.Enabled = true;
            UpdateBatchConfigNameValidationState();
        }

        /// <summary>
        /// Marks the dirty flag for pending editor changes so that switching batch items
        /// can prompt whether the in-editor changes should be saved.
        /// </summary>
        private void MarkEditorsDirty()
        {
            // Does not set _isDirty: editor edits reach the configuration only once they are saved
            // into the dictionary, and that path calls MarkDirty.
            if (_isInitializing || _isLoadingEditors)
                return;

            _hasPendingEditorChanges = true;
            btnOk.Enabled = true;
            UpdateBatchConfigNameValidationState();
        }

        /// <summary>
        /// From here on, editor changes belong to this step's description.
        /// </summary>
        private void ResetEditorDirtyTracking(BatchStep step)
        {
            _currentLoadedDescription = step.Description;
            _hasPendingEditorChanges = false;
        }

        /// <summary>
        /// Pending step edits are saved first, because TrySaveConfiguration reads steps only from
        /// the dictionary and needs the _isDirty flag that saving sets.
        /// </summary>
        private void OnOkClick(object sender, EventArgs e)
        {
            if (_hasPendingEditorChanges)
            {
                if (!SavePendingEditorChanges())
                {
                    // The OK button carries DialogResult.OK from the designer, so resetting it to
                    // None is what stops the dialog from closing.
                    DialogResult = DialogResult.None;   // keep the dialog open – user must fix the issue first
                    return;
                }
            }

            if (!TrySaveConfiguration())
            {
                DialogResult = DialogResult.None;
                return;
            }

            DialogResult = DialogResult.OK;
            // OnFormClosing still runs, but both flags are now clear, so it skips the prompt and
            // only passes the name to the owner.
            Close();
        }

        #endregion

        #region batch list

        /// <summary>
        /// If the prompt's save fails, the previous item is selected again; choosing No drops the
        /// edits and the clicked step is loaded over them. When no step was loaded, the fallback
        /// item is null, which clears the selection.
        /// </summary>
        private void OnBatchSelectionChanged(object sender, EventArgs e)
        {
            if (_isInitializing || _isChangingSelection)
                return;

            var selected = listBatch.SelectedItem as string;
            if (string.IsNullOrEmpty(selected))
                return;

            if (!TryHandleUnsavedEditorChanges())
            {
                _isChangingSelection = true;
                try { listBatch.SelectedItem = _currentLoadedDescription; }
                finally { _isChangingSelection = false; }
                return;
            }

            // Saving may have added the edited step and selected it; the clicked step stays selected.
            _isChangingSelection = true;
            try { listBatch.SelectedItem = selected; }
            finally { _isChangingSelection = false; }

            if (_batchSteps.TryGetValue(selected, out var step))
                LoadStepIntoEditors(step);
        }

        /// <summary>
        /// Any button other than the left clears the drag candidate; a press outside every item
        /// gives -1.
        /// </summary>
        private void OnBatchListMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                _batchDragIndex = -1;
                return;
            }

            _batchDragStart = e.Location;
            _batchDragIndex = GetBatchItemIndexAtPoint(e.Location);
        }

        /// <summary>
        /// A drag starts only after the pointer leaves a DragSize rectangle centered on the press
        /// point; with a 4 by 4 size and a press at (50, 20), the rectangle covers x 48 to 51 and y
        /// 18 to 21, so moving to (53, 20) starts it.
        /// </summary>
        private void OnBatchListMouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || _batchDragIndex < 0)
                return;

            var dragSize = SystemInformation.DragSize;
            var dragRect = new Rectangle(
                _batchDragStart.X - dragSize.Width / 2,
                _batchDragStart.Y - dragSize.Height / 2,
                dragSize.Width,
                dragSize.Height);

            if (dragRect.Contains(e.Location))
                return;

            if (listBatch.Items[_batchDragIndex] is string description)
                listBatch.DoDragDrop(description, DragDropEffects.Move);
        }

        /// <summary>
        /// Any string is accepted, including text dragged from other programs; the drop handler
        /// ignores strings that are not list items.
        /// </summary>
        private void OnBatchListDragOver(object sender, DragEventArgs e)
        {
            e.Effect = e.Data != null && e.Data.GetDataPresent(typeof(string))
                ? DragDropEffects.Move
                : DragDropEffects.None;
        }

        /// <summary>
        /// Opens a file dialog so the user can pick the executable visually.
        /// </summary>
        private void OnExecutableButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            // A null result leaves the current path unchanged.
            var fileName = AppDialogs.ShowExecutableFileDialog(this, txtExecutable.Text);
            if (fileName != null)
                txtExecutable.Text = fileName;
        }

        /// <summary>
        /// Only list order changes; the dictionary has no order. With [A, B, C, D], dropping A on C
        /// removes index 0, shifts the target from 2 to 1 and gives [B, A, C, D]; dropping below
        /// the last item sets the target to Count (4), which becomes 3 and gives [B, C, D, A].
        /// </summary>
        private void OnBatchListDragDrop(object sender, DragEventArgs e)
        {
            if (e.Data == null || !e.Data.GetDataPresent(typeof(string)))
                return;

            if (e.Data.GetData(typeof(string)) is not string description || string.IsNullOrEmpty(description))
                return;

            int sourceIndex = listBatch.Items.IndexOf(description);
            if (sourceIndex < 0)
                return;

            // DragEventArgs gives screen coordinates, so they are converted before hit-testing.
            var clientPoint = listBatch.PointToClient(new Point(e.X, e.Y));
            int targetIndex = GetBatchItemIndexAtPoint(clientPoint);
            if (targetIndex < 0)
                targetIndex = listBatch.Items.Count;

            if (targetIndex == sourceIndex)
                return;

            _isChangingSelection = true;
            try
            {
                listBatch.Items.RemoveAt(sourceIndex);
                if (targetIndex > sourceIndex)
                    targetIndex--;
                listBatch.Items.Insert(targetIndex, description);
                listBatch.SelectedItem = description;
            }
            finally
            {
                _isChangingSelection = false;
            }

            MarkDirty();
        }

        /// <summary>
        /// Scans item rectangles one by one and returns -1 when the point misses them all.
        /// </summary>
        private int GetBatchItemIndexAtPoint(Point point)
        {
            for (int i = 0; i < listBatch.Items.Count; i++)
            {
                if (listBatch.GetItemRectangle(i).Contains(point))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Returns true when the caller may go on: nothing is pending, the user declined (the edits
        /// are dropped), or the save succeeded; only a failed save returns false.
        /// </summary>
        private bool TryHandleUnsavedEditorChanges()
        {
            if (!_hasPendingEditorChanges)
                return true;

            var result = AppDialogs.ShowUnsavedDataYNQuestion();
            if (result != DialogResult.Yes)
                return true;

            return SavePendingEditorChanges();
        }

        /// <summary>
        /// The editors count as a new step when no step was loaded, or when the loaded description
        /// is gone, for example after that step was deleted and the editors changed again.
        /// </summary>
        private bool SavePendingEditorChanges()
        {
            if (!string.IsNullOrEmpty(_currentLoadedDescription) && _batchSteps.ContainsKey(_currentLoadedDescription))
                return SaveEditorChangesForDescription(_currentLoadedDescription);

            return TryAddStepFromEditors();
        }

        /// <summary>
        /// An empty or case-insensitively duplicate description shows a message and returns false
        /// without changing anything.
        /// </summary>
        private bool TryAddStepFromEditors()
        {
            var description = txtDescription.Text.Trim();
            if (string.IsNullOrEmpty(description))
            {
                AppDialogs.ShowMissingDescriptionInfo();
                return false;
            }

            if (DescriptionExists(description))
            {
                AppDialogs.ShowExistingDescriptionInfoForAdd();
                return false;
            }

            var newStep = CreateStepFromInputs(description);
            _batchSteps[description] = newStep;

            // The new item is selected under the guard so OnBatchSelectionChanged does not prompt
            // or reload.
            _isChangingSelection = true;
            try
            {
                listBatch.Items.Add(description);
                listBatch.SelectedItem = description;
            }
            finally
            {
                _isChangingSelection = false;
            }

            MarkDirty();
            Log.Info($"Added batch step '{description}'.");
            ResetEditorDirtyTracking(newStep);
            return true;
        }

        /// <summary>
        /// Saves the in-editor values to the step with the given description,
        /// renaming it if the description was changed.
        /// </summary>
        private bool SaveEditorChangesForDescription(string originalDescription)
        {
            var newDescription = txtDescription.Text.Trim();
            if (string.IsNullOrEmpty(newDescription))
            {
                AppDialogs.ShowExistingDescriptionInfoForUpdateEmpty();
                return false;
            }

            if (!string.Equals(originalDescription, newDescription, StringComparison.OrdinalIgnoreCase)
                && DescriptionExists(newDescription))
            {
                AppDialogs.ShowExistingDescriptionInfoForUpdateConflict();
                return false;
            }

            if (!_batchSteps.ContainsKey(originalDescription))
                return false;

            var updatedStep = CreateStepFromInputs(newDescription);
            _batchSteps.Remove(originalDescription);
            _batchSteps[newDescription] = updatedStep;

            var index = listBatch.Items.IndexOf(originalDescription);
            if (index >= 0)
                listBatch.Items[index] = newDescription;

            MarkDirty();
            Log.Info($"Updated batch step '{originalDescription}' to '{newDescription}'.");
            ResetEditorDirtyTracking(updatedStep);
            return true;
        }

        /// <summary>
        /// Returns true without writing when nothing is dirty. A stored configuration with the same
        /// name that is not the one being edited counts as a duplicate; the one being edited is
        /// updated in place and keeps its stored name, while a new one is added and becomes the
        /// active configuration, so later saves update it.
        /// </summary>
        private bool TrySaveConfiguration()
        {
            if (!_isDirty)
                return true;

            var name = txtBatchConfigName.Text.Trim();
            if (string.IsNullOrEmpty(name))
            {
                AppDialogs.ShowMissingBatchConfigNameInfo();
                return false;
            }

            var newConfig = new PlantBatch.Models.BatchConfiguration
            {
                Name                              = name,
                RemoveBatchFile                   = chkRemoveBatchFile.Checked,
                KillExecutableWithDelay           = chkKillWithDelay.Checked,
                KillDelaySeconds                  = (int)spnKillDelay.Value,
                DismissVaultUndoCheckoutDialog    = chkDismissVaultUndoCheckoutDialog.Checked,
                ShowDialogBeforeExecutingScript   = chkShowDialogBeforeExecutingScript.Checked,
                Steps                             = GetOrderedSteps()
            };

            var existing = _allConfigurations.FirstOrDefault(c =>
                string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));

            if (existing != null && !ReferenceEquals(existing, _activeConfiguration))
            {
                AppDialogs.ShowDuplicateBatchConfigNameInfo(name);
                return false;
            }

            if (existing != null)
            {
                existing.RemoveBatchFile                 = newConfig.RemoveBatchFile;
                existing.KillExecutableWithDelay         = newConfig.KillExecutableWithDelay;
                existing.KillDelaySeconds                = newConfig.KillDelaySeconds;
                existing.DismissVaultUndoCheckoutDialog  = newConfig.DismissVaultUndoCheckoutDialog;
                existing.ShowDialogBeforeExecutingScript = newConfig.ShowDialogBeforeExecutingScript;
                existing.Steps                           = newConfig.Steps;
                Log.Info($"Updated batch configuration '{name}' with {newConfig.Steps.Count} steps.");
            }
            else
            {
                _allConfigurations.Add(newConfig);
                _activeConfiguration = newConfig;
                Log.Info($"Created batch configuration '{name}' with {newConfig.Steps.Count} steps.");
            }

            BatchConfigurationStorage.SaveConfigurations(_allConfigurations);
            _isDirty = false;

            return true;
        }

        /// <summary>
        /// Follows the list box's display order and clones each step, so the saved configuration
        /// shares no objects with the working dictionary; items with no dictionary entry are
        /// skipped.
        /// </summary>
        private List<BatchStep> GetOrderedSteps()
        {
            var ordered = new List<BatchStep>();
            foreach (var item in listBatch.Items)
            {
                if (item is not string description)
                    continue;

                if (_batchSteps.TryGetValue(description, out var step))
                    ordered.Add(step.Clone());
            }

            return ordered;
        }

        /// <summary>
        /// base.OnFormClosing runs first so that a handler which already cancelled the close wins.
        /// Yes saves pending step edits and then the configuration, cancelling the close if either
        /// fails; No closes without saving; Cancel keeps the form open.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.Cancel) return;

            // If the user already saved or nothing changed, close immediately
            if (!_hasPendingEditorChanges && !_isDirty)
            {
                PushBatchConfigurationNameToOwner();
                return;
            }

            var result = AppDialogs.ShowUnsavedDataYNCQuestion();
            if (result == DialogResult.Cancel)
            {
                e.Cancel = true;
                return;
            }

            if (result != DialogResult.Yes)
            {
                PushBatchConfigurationNameToOwner();
                return;
            }

            // User chose Yes – persist any pending changes
            if (_hasPendingEditorChanges)
            {
                if (!SavePendingEditorChanges())
                {
                    e.Cancel = true;
                    return;
                }
            }

            if (!TrySaveConfiguration())
            {
                e.Cancel = true;
            }

            if (!e.Cancel)
                PushBatchConfigurationNameToOwner();
        }

        /// <summary>
        /// Nothing is passed for a new configuration that was never saved, nor when the owner is
        /// not a MainForm.
        /// </summary>
        private void PushBatchConfigurationNameToOwner()
        {
            if (_activeConfiguration == null)
                return;

            if (Owner is MainForm mainForm)
                mainForm.SetBatchConfigurationName(txtBatchConfigName.Text);
        }

        /// <summary>
        /// Blank counts as unique so an empty box is not shown in red; TrySaveConfiguration rejects
        /// a blank name itself.
        /// </summary>
        private bool IsBatchConfigurationNameUnique(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return true;

            return !_allConfigurations.Any(c =>
                string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// In new mode a name that matches any stored configuration, ignoring case, turns the box
        /// red and disables OK; a unique name restores the color, and OK is enabled again only if
        /// something is waiting to be saved.
        /// </summary>
        private void UpdateBatchConfigNameValidationState()
        {
            if (_isEditMode)
            {
                txtBatchConfigName.BackColor = _defaultBatchConfigNameBackColor;
                return;
            }

            var name = txtBatchConfigName.Text.Trim();
            var unique = IsBatchConfigurationNameUnique(name);

            txtBatchConfigName.BackColor = unique ? _defaultBatchConfigNameBackColor : Color.Red;

            // Ensure OK can still be pressed after the user fixed an invalid batch config name.
            if (!unique)
            {
                btnOk.Enabled = false;
                return;
            }

            if (_isDirty || _hasPendingEditorChanges)
                btnOk.Enabled = true;
        }

        #endregion

        /// <summary>
        /// components owns the two context menus.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the form; its English texts are overwritten by Localize. OK and Cancel are the
        /// form's Accept and Cancel buttons, so Enter and Esc trigger them, and the kill-delay
        /// spinner starts at 10.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            layoutRoot = new TableLayoutPanel();
            lblBatchConfigName = new LabelControl();
            txtBatchConfigName = new TextEdit();
            splitMain = new SplitContainer();
            layoutLeft = new TableLayoutPanel();
            grpExecutable = new GroupControl();
            menuExecutable = new ContextMenuStrip(components);
            menuAddToBatch = new ToolStripMenuItem();
            menuUpdate = new ToolStripMenuItem();
            lblDescription = new LabelControl();
            txtDescription = new TextEdit();
            lblExecutable = new LabelControl();
            chkExecuteSeparately = new CheckEdit();
            chkRunInHiddenMode = new CheckEdit();
            txtExecutable = new ButtonEdit();
            txtArguments = new TextEdit();
            lblArguments = new LabelControl();
            grpScripts = new GroupControl();
            layoutScripts = new TableLayoutPanel();
            lblPreScript = new LabelControl();
            memoPreScript = new MemoEdit();
            lblExecScript = new LabelControl();
            memoExecScript = new MemoEdit();
            lblPostScript = new LabelControl();
            memoPostScript = new MemoEdit();
            layoutRight = new TableLayoutPanel();
            grpBatch = new GroupControl();
            listBatch = new ListBoxControl();
            menuBatch = new ContextMenuStrip(components);
            menuDeleteFromBatch = new ToolStripMenuItem();
            grpVariables = new GroupControl();
            tabReference = new XtraTabControl();
            tabPageVariables = new XtraTabPage();
            memoVariables = new MemoEdit();
            tabPageArguments = new XtraTabPage();
            memoArguments = new MemoEdit();
            grpBatchFileOptions = new GroupControl();
            chkRemoveBatchFile = new CheckEdit();
            chkKillWithDelay = new CheckEdit();
            lblKillDelay = new LabelControl();
            spnKillDelay = new SpinEdit();
            chkDismissVaultUndoCheckoutDialog = new CheckEdit();
            chkShowDialogBeforeExecutingScript = new CheckEdit();
            flowButtons = new FlowLayoutPanel();
            btnCancel = new SimpleButton();
            btnOk = new SimpleButton();
            layoutRoot.SuspendLayout();
            ((ISupportInitialize)txtBatchConfigName.Properties).BeginInit();
            ((ISupportInitialize)splitMain).BeginInit();
            splitMain.Panel1.SuspendLayout();
            splitMain.Panel2.SuspendLayout();
            splitMain.SuspendLayout();
            layoutLeft.SuspendLayout();
            ((ISupportInitialize)grpExecutable).BeginInit();
            grpExecutable.SuspendLayout();
            menuExecutable.SuspendLayout();
            ((ISupportInitialize)txtDescription.Properties).BeginInit();
            ((ISupportInitialize)chkExecuteSeparately.Properties).BeginInit();
            ((ISupportInitialize)chkRunInHiddenMode.Properties).BeginInit();
            ((ISupportInitialize)txtExecutable.Properties).BeginInit();
            ((ISupportInitialize)txtArguments.Properties).BeginInit();
            ((ISupportInitialize)grpScripts).BeginInit();
            grpScripts.SuspendLayout();
            layoutScripts.SuspendLayout();
            ((ISupportInitialize)memoPreScript.Properties).BeginInit();
            ((ISupportInitialize)memoExecScript.Properties).BeginInit();
            ((ISupportInitialize)memoPostScript.Properties).BeginInit();
            layoutRight.SuspendLayout();
            ((ISupportInitialize)grpBatch).BeginInit();
            grpBatch.SuspendLayout();
            ((ISupportInitialize)listBatch).BeginInit();
            menuBatch.SuspendLayout();
            ((ISupportInitialize)grpVariables).BeginInit();
            grpVariables.SuspendLayout();
            ((ISupportInitialize)tabReference).BeginInit();
            tabReference.SuspendLayout();
            tabPageVariables.SuspendLayout();
            tabPageArguments.SuspendLayout();
            ((ISupportInitialize)memoVariables.Properties).BeginInit();
            ((ISupportInitialize)memoArguments.Properties).BeginInit();
            ((ISupportInitialize)grpBatchFileOptions).BeginInit();
            grpBatchFileOptions.SuspendLayout();
            ((ISupportInitialize)chkRemoveBatchFile.Properties).BeginInit();
            ((ISupportInitialize)chkKillWithDelay.Properties).BeginInit();
            ((ISupportInitialize)spnKillDelay.Properties).BeginInit();
            ((ISupportInitialize)chkDismissVaultUndoCheckoutDialog.Properties).BeginInit();
            ((ISupportInitialize)chkShowDialogBeforeExecutingScript.Properties).BeginInit();
            flowButtons.SuspendLayout();
            SuspendLayout();
            layoutRoot.ColumnCount = 1;
            layoutRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            layoutRoot.Controls.Add(lblBatchConfigName, 0, 0);
            layoutRoot.Controls.Add(txtBatchConfigName, 0, 1);
            layoutRoot.Controls.Add(splitMain, 0, 2);
            layoutRoot.Controls.Add(flowButtons, 0, 3);
            layoutRoot.Dock = DockStyle.Fill;
            layoutRoot.Location = new Point(0, 0);
            layoutRoot.Name = "layoutRoot";
            layoutRoot.Padding = new Padding(10);
            layoutRoot.RowCount = 4;
            layoutRoot.RowStyles.Add(new RowStyle());
            layoutRoot.RowStyles.Add(new RowStyle());
            layoutRoot.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            layoutRoot.RowStyles.Add(new RowStyle());
            layoutRoot.Size = new Size(1120, 968);
            layoutRoot.TabIndex = 0;
            lblBatchConfigName.Appearance.Font = new Font("Segoe UI", 9F);
            lblBatchConfigName.Appearance.Options.UseFont = true;
            lblBatchConfigName.Location = new Point(13, 13);
            lblBatchConfigName.Margin = new Padding(3, 3, 3, 0);
            lblBatchConfigName.Name = "lblBatchConfigName";
            lblBatchConfigName.Size = new Size(142, 15);
            lblBatchConfigName.TabIndex = 0;
            lblBatchConfigName.Text = "Batch Configuration Name";
            txtBatchConfigName.Dock = DockStyle.Top;
            txtBatchConfigName.Location = new Point(13, 32);
            txtBatchConfigName.Margin = new Padding(3, 4, 3, 6);
            txtBatchConfigName.Name = "txtBatchConfigName";
            txtBatchConfigName.Size = new Size(1094, 20);
            txtBatchConfigName.TabIndex = 1;
            splitMain.Dock = DockStyle.Fill;
            splitMain.FixedPanel = FixedPanel.Panel1;
            splitMain.Location = new Point(10, 58);
            splitMain.Margin = new Padding(0, 0, 0, 8);
            splitMain.Name = "splitMain";
            splitMain.Panel1.Controls.Add(layoutLeft);
            splitMain.Panel1MinSize = 400;
            splitMain.Panel2.Controls.Add(layoutRight);
            splitMain.Size = new Size(1100, 861);
            splitMain.SplitterDistance = 491;
            splitMain.SplitterWidth = 8;
            splitMain.TabIndex = 2;
            splitMain.TabStop = false;
            layoutLeft.ColumnCount = 1;
            layoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            layoutLeft.Controls.Add(grpExecutable, 0, 0);
            layoutLeft.Controls.Add(grpScripts, 0, 1);
            layoutLeft.Dock = DockStyle.Fill;
            layoutLeft.Location = new Point(0, 0);
            layoutLeft.Name = "layoutLeft";
            layoutLeft.RowCount = 2;
            layoutLeft.RowStyles.Add(new RowStyle(SizeType.Absolute, 245F));
            layoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            layoutLeft.Size = new Size(491, 861);
            layoutLeft.TabIndex = 0;
            grpExecutable.ContextMenuStrip = menuExecutable;
            grpExecutable.Controls.Add(lblDescription);
            grpExecutable.Controls.Add(txtDescription);
            grpExecutable.Controls.Add(lblExecutable);
            grpExecutable.Controls.Add(chkExecuteSeparately);
            grpExecutable.Controls.Add(chkRunInHiddenMode);
            grpExecutable.Controls.Add(chkKillWithDelay);
            grpExecutable.Controls.Add(lblKillDelay);
            grpExecutable.Controls.Add(spnKillDelay);
            grpExecutable.Controls.Add(chkDismissVaultUndoCheckoutDialog);
            grpExecutable.Controls.Add(txtExecutable);
            grpExecutable.Controls.Add(txtArguments);
            grpExecutable.Controls.Add(lblArguments);
            grpExecutable.Dock = DockStyle.Fill;
            grpExecutable.Location = new Point(0, 0);
            grpExecutable.Margin = new Padding(0, 0, 0, 8);
            grpExecutable.Name = "grpExecutable";
            grpExecutable.Size = new Size(491, 245);
            grpExecutable.TabIndex = 0;
            grpExecutable.Text = "Executable, Arguments, Options";
            menuExecutable.Items.AddRange(new ToolStripItem[] { menuAddToBatch, menuUpdate });
            menuExecutable.Name = "menuExecutable";
            menuExecutable.Size = new Size(144, 48);
            menuAddToBatch.Name = "menuAddToBatch";
            menuAddToBatch.Size = new Size(143, 22);
            menuAddToBatch.Text = "Add to Batch";
            menuUpdate.Name = "menuUpdate";
            menuUpdate.Size = new Size(143, 22);
            menuUpdate.Text = "Update";
            lblDescription.Location = new Point(5, 26);
            lblDescription.Name = "lblDescription";
            lblDescription.Size = new Size(53, 13);
            lblDescription.TabIndex = 0;
            lblDescription.Text = "Description";
            txtDescription.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            txtDescription.Location = new Point(5, 42);
            txtDescription.Margin = new Padding(0, 0, 0, 8);
            txtDescription.Name = "txtDescription";
            txtDescription.Size = new Size(479, 20);
            txtDescription.TabIndex = 1;
            lblExecutable.Location = new Point(5, 73);
            lblExecutable.Name = "lblExecutable";
            lblExecutable.Size = new Size(53, 13);
            lblExecutable.TabIndex = 2;
            lblExecutable.Text = "Executable";
            chkExecuteSeparately.Location = new Point(5, 164);
            chkExecuteSeparately.Margin = new Padding(0);
            chkExecuteSeparately.Name = "chkExecuteSeparately";
            chkExecuteSeparately.Properties.Caption = "Execute for each file separately";
            chkExecuteSeparately.Size = new Size(191, 20);
            chkExecuteSeparately.TabIndex = 6;
            chkRunInHiddenMode.Location = new Point(5, 188);
            chkRunInHiddenMode.Margin = new Padding(0);
            chkRunInHiddenMode.Name = "chkRunInHiddenMode";
            chkRunInHiddenMode.Properties.Caption = "Run AutoCAD in HIDDEN mode";
            chkRunInHiddenMode.Size = new Size(250, 20);
            chkRunInHiddenMode.TabIndex = 7;
            txtExecutable.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            txtExecutable.Location = new Point(5, 89);
            txtExecutable.Margin = new Padding(0, 0, 0, 8);
            txtExecutable.Name = "txtExecutable";
            txtExecutable.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            txtExecutable.Size = new Size(479, 20);
            txtExecutable.TabIndex = 3;
            txtArguments.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            txtArguments.Location = new Point(5, 136);
            txtArguments.Margin = new Padding(0, 0, 0, 8);
            txtArguments.Name = "txtArguments";
            txtArguments.Size = new Size(479, 20);
            txtArguments.TabIndex = 5;
            lblArguments.Location = new Point(5, 120);
            lblArguments.Name = "lblArguments";
            lblArguments.Size = new Size(52, 13);
            lblArguments.TabIndex = 4;
            lblArguments.Text = "Arguments";
            grpScripts.Controls.Add(layoutScripts);
            grpScripts.Dock = DockStyle.Fill;
            grpScripts.Location = new Point(0, 200);
            grpScripts.Margin = new Padding(0);
            grpScripts.Name = "grpScripts";
            grpScripts.Size = new Size(491, 661);
            grpScripts.TabIndex = 1;
            grpScripts.Text = "Scripts";
            layoutScripts.ColumnCount = 1;
            layoutScripts.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            layoutScripts.Controls.Add(lblPreScript, 0, 0);
            layoutScripts.Controls.Add(memoPreScript, 0, 1);
            layoutScripts.Controls.Add(lblExecScript, 0, 2);
            layoutScripts.Controls.Add(memoExecScript, 0, 3);
            layoutScripts.Controls.Add(lblPostScript, 0, 4);
            layoutScripts.Controls.Add(memoPostScript, 0, 5);
            layoutScripts.Dock = DockStyle.Fill;
            layoutScripts.Location = new Point(2, 23);
            layoutScripts.Name = "layoutScripts";
            layoutScripts.RowCount = 6;
            layoutScripts.RowStyles.Add(new RowStyle());
            layoutScripts.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            layoutScripts.RowStyles.Add(new RowStyle());
            layoutScripts.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            layoutScripts.RowStyles.Add(new RowStyle());
            layoutScripts.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            layoutScripts.Size = new Size(487, 636);
            layoutScripts.TabIndex = 0;
            lblPreScript.Location = new Point(3, 3);
            lblPreScript.Margin = new Padding(3, 3, 3, 0);
            lblPreScript.Name = "lblPreScript";
            lblPreScript.Size = new Size(101, 13);
            lblPreScript.TabIndex = 0;
            lblPreScript.Text = "Pre-Processing Script";
            memoPreScript.Dock = DockStyle.Fill;
            memoPreScript.Location = new Point(3, 19);
            memoPreScript.Margin = new Padding(3, 3, 3, 8);
            memoPreScript.Name = "memoPreScript";
            memoPreScript.Size = new Size(481, 183);
            memoPreScript.TabIndex = 1;
            lblExecScript.Location = new Point(3, 213);
            lblExecScript.Name = "lblExecScript";
            lblExecScript.Size = new Size(77, 13);
            lblExecScript.TabIndex = 2;
            lblExecScript.Text = "Execution Script";
            memoExecScript.Dock = DockStyle.Fill;
            memoExecScript.Location = new Point(3, 232);
            memoExecScript.Margin = new Padding(3, 3, 3, 8);
            memoExecScript.Name = "memoExecScript";
            memoExecScript.Size = new Size(481, 183);
            memoExecScript.TabIndex = 3;
            lblPostScript.Location = new Point(3, 426);
            lblPostScript.Name = "lblPostScript";
            lblPostScript.Size = new Size(106, 13);
            lblPostScript.TabIndex = 4;
            lblPostScript.Text = "Post-Processing Script";
            memoPostScript.Dock = DockStyle.Fill;
            memoPostScript.Location = new Point(3, 445);
            memoPostScript.Name = "memoPostScript";
            memoPostScript.Size = new Size(481, 188);
            memoPostScript.TabIndex = 5;
            layoutRight.ColumnCount = 1;
            layoutRight.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            layoutRight.Controls.Add(grpBatch, 0, 0);
            layoutRight.Controls.Add(grpVariables, 0, 1);
            layoutRight.Controls.Add(grpBatchFileOptions, 0, 2);
            layoutRight.Dock = DockStyle.Fill;
            layoutRight.Location = new Point(0, 0);
            layoutRight.Name = "layoutRight";
            layoutRight.RowCount = 3;
            layoutRight.RowStyles.Add(new RowStyle(SizeType.Absolute, 200F));
            layoutRight.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            layoutRight.RowStyles.Add(new RowStyle(SizeType.Absolute, 85F));
            layoutRight.Size = new Size(601, 861);
            layoutRight.TabIndex = 1;
            grpBatch.Controls.Add(listBatch);
            grpBatch.Dock = DockStyle.Fill;
            grpBatch.Location = new Point(0, 0);
            grpBatch.Margin = new Padding(0, 0, 0, 8);
            grpBatch.Name = "grpBatch";
            grpBatch.Size = new Size(601, 192);
            grpBatch.TabIndex = 0;
            grpBatch.Text = "Batch";
            listBatch.ContextMenuStrip = menuBatch;
            listBatch.Dock = DockStyle.Fill;
            listBatch.Location = new Point(2, 23);
            listBatch.Name = "listBatch";
            listBatch.Size = new Size(597, 167);
            listBatch.TabIndex = 0;
            menuBatch.Items.AddRange(new ToolStripItem[] { menuDeleteFromBatch });
            menuBatch.Name = "menuBatch";
            menuBatch.Size = new Size(170, 26);
            menuDeleteFromBatch.Name = "menuDeleteFromBatch";
            menuDeleteFromBatch.Size = new Size(169, 22);
            menuDeleteFromBatch.Text = "Delete from Batch";
            grpVariables.Controls.Add(tabReference);
            grpVariables.Dock = DockStyle.Fill;
            grpVariables.Location = new Point(0, 200);
            grpVariables.Margin = new Padding(0, 0, 0, 8);
            grpVariables.Name = "grpVariables";
            grpVariables.Size = new Size(601, 598);
            grpVariables.TabIndex = 1;
            grpVariables.Text = "Reference";
            tabReference.Dock = DockStyle.Fill;
            tabReference.Location = new Point(2, 23);
            tabReference.Name = "tabReference";
            tabReference.SelectedTabPage = tabPageVariables;
            tabReference.Size = new Size(597, 573);
            tabReference.TabIndex = 0;
            tabReference.TabPages.AddRange(new XtraTabPage[] { tabPageVariables, tabPageArguments });
            tabPageVariables.Controls.Add(memoVariables);
            tabPageVariables.Name = "tabPageVariables";
            tabPageVariables.Size = new Size(595, 545);
            tabPageVariables.Text = "Available Variables";
            memoVariables.Dock = DockStyle.Fill;
            memoVariables.EditValue = "Variables";
            memoVariables.Location = new Point(0, 0);
            memoVariables.Name = "memoVariables";
            memoVariables.Properties.Appearance.Font = new Font("Consolas", 9F);
            memoVariables.Properties.Appearance.Options.UseFont = true;
            memoVariables.Properties.ReadOnly = true;
            memoVariables.Size = new Size(595, 545);
            memoVariables.TabIndex = 0;
            tabPageArguments.Controls.Add(memoArguments);
            tabPageArguments.Name = "tabPageArguments";
            tabPageArguments.Size = new Size(595, 545);
            tabPageArguments.Text = "Common Arguments";
            memoArguments.Dock = DockStyle.Fill;
            memoArguments.EditValue = "Arguments";
            memoArguments.Location = new Point(0, 0);
            memoArguments.Name = "memoArguments";
            memoArguments.Properties.Appearance.Font = new Font("Consolas", 9F);
            memoArguments.Properties.Appearance.Options.UseFont = true;
            memoArguments.Properties.ReadOnly = true;
            memoArguments.Size = new Size(595, 545);
            memoArguments.TabIndex = 0;
            grpBatchFileOptions.Controls.Add(chkRemoveBatchFile);
            grpBatchFileOptions.Controls.Add(chkShowDialogBeforeExecutingScript);
            grpBatchFileOptions.Dock = DockStyle.Fill;
            grpBatchFileOptions.Location = new Point(0, 806);
            grpBatchFileOptions.Margin = new Padding(0);
            grpBatchFileOptions.Name = "grpBatchFileOptions";
            grpBatchFileOptions.Size = new Size(601, 80);
            grpBatchFileOptions.TabIndex = 2;
            grpBatchFileOptions.Text = "Batch File Options";
            chkRemoveBatchFile.Location = new Point(10, 26);
            chkRemoveBatchFile.Name = "chkRemoveBatchFile";
            chkRemoveBatchFile.Properties.Caption = "Remove Batch file after execution";
            chkRemoveBatchFile.Size = new Size(250, 20);
            chkRemoveBatchFile.TabIndex = 0;
            chkShowDialogBeforeExecutingScript.Location = new Point(10, 52);
            chkShowDialogBeforeExecutingScript.Name = "chkShowDialogBeforeExecutingScript";
            chkShowDialogBeforeExecutingScript.Properties.Caption = "Show dialog before executing AutoCAD-Script";
            chkShowDialogBeforeExecutingScript.Size = new Size(320, 20);
            chkShowDialogBeforeExecutingScript.TabIndex = 1;
            chkKillWithDelay.Location = new Point(260, 164);
            chkKillWithDelay.Margin = new Padding(0);
            chkKillWithDelay.Name = "chkKillWithDelay";
            chkKillWithDelay.Properties.Caption = "Kill Executable with delay";
            chkKillWithDelay.Size = new Size(200, 20);
            chkKillWithDelay.TabIndex = 8;
            lblKillDelay.Location = new Point(260, 191);
            lblKillDelay.Name = "lblKillDelay";
            lblKillDelay.Size = new Size(100, 13);
            lblKillDelay.TabIndex = 9;
            lblKillDelay.Text = "Delay time (sec)";
            spnKillDelay.EditValue = new decimal(new int[] { 10, 0, 0, 0 });
            spnKillDelay.Location = new Point(370, 188);
            spnKillDelay.Name = "spnKillDelay";
            spnKillDelay.Properties.Buttons.Clear();
            spnKillDelay.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            spnKillDelay.Properties.IsFloatValue = false;
            spnKillDelay.Properties.MaskSettings.Set("mask", "N00");
            spnKillDelay.Properties.MaxValue = new decimal(new int[] { 3600, 0, 0, 0 });
            spnKillDelay.Properties.MinValue = new decimal(new int[] { 0, 0, 0, 0 });
            spnKillDelay.Size = new Size(80, 20);
            spnKillDelay.TabIndex = 10;
            chkDismissVaultUndoCheckoutDialog.Location = new System.Drawing.Point(260, 212);
            chkDismissVaultUndoCheckoutDialog.Margin = new System.Windows.Forms.Padding(0);
            chkDismissVaultUndoCheckoutDialog.Name = "chkDismissVaultUndoCheckoutDialog";
            chkDismissVaultUndoCheckoutDialog.Properties.Caption = "Auto-dismiss Undo Check Out dialog";
            chkDismissVaultUndoCheckoutDialog.Size = new System.Drawing.Size(320, 20);
            chkDismissVaultUndoCheckoutDialog.TabIndex = 11;
            flowButtons.Anchor = AnchorStyles.Right;
            flowButtons.AutoSize = true;
            flowButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            flowButtons.Controls.Add(btnCancel);
            flowButtons.Controls.Add(btnOk);
            flowButtons.FlowDirection = FlowDirection.RightToLeft;
            flowButtons.Location = new Point(952, 935);
            flowButtons.Margin = new Padding(0, 8, 0, 0);
            flowButtons.Name = "flowButtons";
            flowButtons.Size = new Size(158, 23);
            flowButtons.TabIndex = 3;
            flowButtons.WrapContents = false;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(83, 0);
            btnCancel.Margin = new Padding(4, 0, 0, 0);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 0;
            btnCancel.Text = "Cancel";
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Location = new Point(4, 0);
            btnOk.Margin = new Padding(4, 0, 0, 0);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(75, 23);
            btnOk.TabIndex = 1;
            btnOk.Text = "OK";
            AcceptButton = btnOk;
            AutoScaleMode = AutoScaleMode.None;
            CancelButton = btnCancel;
            ClientSize = new Size(1120, 968);
            Controls.Add(layoutRoot);
            MinimumSize = new Size(850, 700);
            HelpButton = true;
            Name = "BatchConfigurationForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Batch Configuration";
            layoutRoot.ResumeLayout(false);
            layoutRoot.PerformLayout();
            ((ISupportInitialize)txtBatchConfigName.Properties).EndInit();
            splitMain.Panel1.ResumeLayout(false);
            splitMain.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitMain).EndInit();
            splitMain.ResumeLayout(false);
            layoutLeft.ResumeLayout(false);
            ((ISupportInitialize)grpExecutable).EndInit();
            grpExecutable.ResumeLayout(false);
            grpExecutable.PerformLayout();
            menuExecutable.ResumeLayout(false);
            ((ISupportInitialize)txtDescription.Properties).EndInit();
            ((ISupportInitialize)chkExecuteSeparately.Properties).EndInit();
            ((ISupportInitialize)chkRunInHiddenMode.Properties).EndInit();
            ((ISupportInitialize)txtExecutable.Properties).EndInit();
            ((ISupportInitialize)txtArguments.Properties).EndInit();
            ((ISupportInitialize)grpScripts).EndInit();
            grpScripts.ResumeLayout(false);
            layoutScripts.ResumeLayout(false);
            layoutScripts.PerformLayout();
            ((ISupportInitialize)memoPreScript.Properties).EndInit();
            ((ISupportInitialize)memoExecScript.Properties).EndInit();
            ((ISupportInitialize)memoPostScript.Properties).EndInit();
            layoutRight.ResumeLayout(false);
            ((ISupportInitialize)grpBatch).EndInit();
            grpBatch.ResumeLayout(false);
            ((ISupportInitialize)listBatch).EndInit();
            menuBatch.ResumeLayout(false);
            ((ISupportInitialize)grpVariables).EndInit();
            grpVariables.ResumeLayout(false);
            ((ISupportInitialize)tabReference).EndInit();
            tabReference.ResumeLayout(false);
            tabPageVariables.ResumeLayout(false);
            tabPageArguments.ResumeLayout(false);
            ((ISupportInitialize)memoVariables.Properties).EndInit();
            ((ISupportInitialize)memoArguments.Properties).EndInit();
            ((ISupportInitialize)grpBatchFileOptions).EndInit();
            grpBatchFileOptions.ResumeLayout(false);
            ((ISupportInitialize)chkRemoveBatchFile.Properties).EndInit();
            ((ISupportInitialize)chkKillWithDelay.Properties).EndInit();
            ((ISupportInitialize)spnKillDelay.Properties).EndInit();
            ((ISupportInitialize)chkDismissVaultUndoCheckoutDialog.Properties).EndInit();
            ((ISupportInitialize)chkShowDialogBeforeExecutingScript.Properties).EndInit();
            flowButtons.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
