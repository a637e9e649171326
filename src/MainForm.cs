/*
 * Drives a batch run. The user picks a plant project (a local file, or a cloud or Vault project
 * downloaded through the cloud console), ticks drawings in category trees built from the project's
 * .dcf databases, picks a named batch configuration and runs it. A project choice in the combo
 * sets _currentProject, which BuildDrawingTrees reads to fill both trees. The ticked drawing
 * paths, the configuration and the project path then go to ExecuteBatchAsync. When a cloud session
 * is ready, it checks out drawings before the run and undoes the checkout afterwards. Command-line
 * options can preset all of this and start an automatic run, which can also be hidden.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows.Forms;
using FenroNor.AcPlant;
using FenroNor.AcPlantCommon;
using FenroNor.DevExpressUtils;
using FenroNor.PlantProjectSetup.PlantProjectSetup;
using FenroNor.PlantToolLogger;
using FenroNor.PlantToolResources;
using FenroNor.PlantToolResources.Resources;
using FenroNor.PlantToolsAllModule;
using FenroNor.PlantToolsCommon;
using FenroNor.PlantToolsCommon.Cloud;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using log4net;
using PlantBatch.Models;
using PlantBatch.Services;
using FenroNor.PlantToolsCommon.HelpViewer;
using ColorDepth = System.Windows.Forms.ColorDepth;

namespace PlantBatch
{
    public class MainForm : XtraFormWithHelpButton
    {
        private static ILog Log => LogHelper.Log();

        /// <summary>
        /// Process names polled by WaitForAcadHelpersToExitAsync after a run. Only instances
        /// started at or after the batch start time count, so AutoCAD sessions the user already had
        /// open do not hold up undoing this run's checkouts.
        /// </summary>
        private static readonly string[] _acadHelperProcessNames = { "acad", "AcWebBrowser", "AdCefWebBrowser", "AdSSO", "AdskAccessUI" };

        /// <summary>
        /// Positions in _treeIcons, which follow the order of the AddImage calls in
        /// InitializeDrawingTrees. The icon helpers and ApplyBlockedIconsRecursive write the same
        /// positions as literal numbers, so a change to that order has to be made in both places.
        /// </summary>
        private const int TreeIconFolder = 0;
        private const int TreeIconDrawing = 1;
        private const int TreeIconPidCategory = 2;
        private const int TreeIcon3DCategory = 3;
        private const int TreeIconOrthoCategory = 4;
        private const int TreeIconIsoCategory = 5;
        private const int TreeIconIsoLineNumber = 6;
        private const int TreeIconIsoType = 7;
        private const int TreeIconDrawingBlocked = 8;
        /// <summary>
        /// Positions in _projectIcons. InitializeProjectCombo adds the cloud icon first and the
        /// Vault icon second. GetProjectImageIndex and the download handlers store these positions
        /// per project path.
        /// </summary>
        private const int ProjectIconCloud = 0;
        private const int ProjectIconVault = 1;

        /// <summary>
        /// The resolver is shared. The constructor hands it to the execution service, and
        /// UpdateExecuteButtonState and ExecuteBatchAsync ask it whether a configuration needs
        /// drawing paths or categories.
        /// </summary>
        private readonly VariableResolver _variableResolver = new VariableResolver();
        private readonly DrawingProvider _drawingProvider = new DrawingProvider();
        private readonly BatchExecutionService _batchExecutionService;
        private readonly CloudDrawingService _cloudDrawingService = new CloudDrawingService();
        private readonly WorkspaceService _workspaceService = new WorkspaceService();
        private readonly ProjectService _projectService = new ProjectService();

        /// <summary>
        /// In-memory copy of the stored batch configurations. LoadBatchConfigurations and
        /// OnDeleteButtonClick replace it, and the copy/rename path edits it in place before saving
        /// the whole list back. Names are matched ignoring case everywhere.
        /// </summary>
        private List<BatchConfiguration> _configurations = new();
        /// <summary>
        /// Recent projects in the order they appear in the combo after its four fixed command
        /// entries. PopulateProjectComboItems rebuilds the combo from this list, so the list has to
        /// be updated before that call.
        /// </summary>
        private readonly List<ProjectComboItem> _recentProjects = new();
        /// <summary>
        /// Icon position per project path, compared ignoring case. The download handlers seed it so
        /// a freshly downloaded project shows the right icon without GetProjectImageIndex
        /// classifying the file.
        /// </summary>
        private readonly Dictionary<string, int> _projectImageIndices = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// The active project. When it is null, BuildTreeList leaves both trees empty and Execute
        /// can only be enabled through ticked drawings.
        /// </summary>
        private ProjectComboItem _currentProject;
        private List<DrawingCategory> _drawingCategories = new();
        /// <summary>
        /// Status-file watcher state for live progress. StartBatchProgressTracking sets these
        /// fields and StopBatchProgressTracking clears them.
        /// </summary>
        private FileSystemWatcher _batchStatusWatcher;
        private string _batchStatusFilePath;
        private string _batchStatusFallbackMessage;
        /// <summary>
        /// Re-entrancy guard. Project handlers set cmbProject.EditValue themselves, which raises
        /// SelectedIndexChanged again. While this flag is true, OnProjectSelectionChanged returns
        /// at once.
        /// </summary>
        private bool _handlingProjectSelection;
        /// <summary>
        /// _allowBatchDropdown is a one-shot permit that OnBatchNameQueryPopUp consumes.
        /// _dropDownShownOnMouseDown tells the click handler that the mouse-down has already opened
        /// the popup.
        /// </summary>
        private bool _allowBatchDropdown;
        private bool _dropDownShownOnMouseDown;
        /// <summary>
        /// While command-line options are applied, this flag stops each category checkbox change
        /// from rebuilding the trees. A single rebuild follows instead.
        /// </summary>
        private bool _applyingCommandLineOptions;
        private CommandLineOptions _commandLineOptions;
        /// <summary>
        /// Flags for automatic runs. _autoExecuteScheduled makes the queued run happen at most
        /// once. _allowAutoExecuteMessages controls the skip warning, _suppressMessages hides
        /// result dialogs, and _closeAfterExecution makes CloseIfRequested close the form.
        /// </summary>
        private bool _autoExecuteScheduled;
        private bool _allowAutoExecuteMessages = true;
        private bool _suppressMessages;
        private bool _closeAfterExecution;
        /// <summary>
        /// Result of RunBatchExecutionAsync. CreationFailed means preparing the batch file threw,
        /// and ExecutionFailed means running it threw. NotStarted remains only if that call never
        /// returned a result.
        /// </summary>
        private enum BatchOutcome { NotStarted, Cancelled, Completed, ExecutionFailed, CreationFailed }
        /// <summary>
        /// State of the inline copy/rename. While the mode is not None, the name box is editable
        /// and shows only confirm and cancel buttons, and _batchConfigurationSourceName holds the
        /// configuration being copied or renamed.
        /// </summary>
        private BatchConfigurationEditMode _batchConfigurationEditMode = BatchConfigurationEditMode.None;
        private string _batchConfigurationSourceName;
        /// <summary>
        /// Double-click guard. A double click on the name combo can change its selection, so these
        /// fields keep the previous name for OnBatchConfigNameSelectedIndexChanged to restore.
        /// </summary>
        private bool _suppressBatchConfigSelectionChange;
        private bool _pendingDoubleClickReset;
        private string _batchConfigurationNameBeforeDoubleClick;
        /// <summary>
        /// Captured once, after the buttons are built and before any validation colours the box.
        /// ExitEditMode and the validation use it to return from the red conflict colour.
        /// </summary>
        private Color _defaultBatchNameBackColor;

        // Buttons embedded in the batch-configuration ButtonEdit
        private EditorButton _deleteButton;
        /// <summary>
        /// Kept in fields so UpdateBatchNameButtons can enable them. The confirm and cancel buttons
        /// are null outside edit mode.
        /// </summary>
        private EditorButton _editButton;
        private EditorButton _copyButton;
        private EditorButton _renameButton;
        private EditorButton _addButton;
        private EditorButton _confirmEditButton;
        private EditorButton _cancelEditButton;
        private EditorButton _dropDownButton;
        /// <summary>
        /// Icon lists built in code. _projectIcons feeds the project combo and its custom drawing,
        /// and _treeIcons serves both trees.
        /// </summary>
        private ImageCollection _projectIcons;
        private ImageCollection _treeIcons;
        /// <summary>
        /// Supplies tooltips for the open project dropdown, showing each recent project's full
        /// path. OnProjectComboPopup attaches it to the popup list each time the list opens.
        /// </summary>
        private ToolTipController _projectToolTipController;

        /// <summary>
        /// Controls created by InitializeComponent, which sets only their layout and defaults. Most
        /// of their behaviour is wired afterwards by the constructor's helpers.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel layoutRoot;
        private DevExpress.XtraEditors.GroupControl grpProjectDrawings;
        private DevExpress.XtraEditors.GroupControl grpBatchConfiguration;
        private System.Windows.Forms.FlowLayoutPanel panelButtons;
        private DevExpress.XtraEditors.SimpleButton btnClose;
        private DevExpress.XtraEditors.SimpleButton btnExecute;
        private System.Windows.Forms.TableLayoutPanel layoutProject;
        private DevExpress.XtraEditors.LabelControl lblProject;
        private DevExpress.XtraEditors.ImageComboBoxEdit cmbProject;
        private DevExpress.XtraEditors.LabelControl lblCategories;
        private System.Windows.Forms.FlowLayoutPanel panelCategories;
        private DevExpress.XtraEditors.CheckEdit chkPnid;
        private DevExpress.XtraEditors.CheckEdit chk3d;
        private DevExpress.XtraEditors.CheckEdit chkOrtho;
        private DevExpress.XtraEditors.CheckEdit chkIso;
        private DevExpress.XtraTab.XtraTabControl tabMain;
        private DevExpress.XtraTab.XtraTabPage tabProjects;
        private DevExpress.XtraTab.XtraTabPage tabDrawings;
        private DevExpress.XtraEditors.PanelControl panelProjects;
        private DevExpress.XtraEditors.PanelControl panelDrawings;
        private DevExpress.XtraTreeList.TreeList treeProjects;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnProjects;
        private FenroNor.DevExpressUtils.TreeListFindControl treeDrawings;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnDrawings;
        private System.Windows.Forms.TableLayoutPanel layoutBatchName;
        private DevExpress.XtraEditors.LabelControl lblName;
        private DevExpress.XtraEditors.ComboBoxEdit txtBatchConfigName;
        private DevExpress.XtraBars.Bar mainMenu;
        private DevExpress.XtraBars.Bar statusBar;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarStaticItem statusVersionLabel;
        private DevExpress.XtraBars.BarStaticItem statusMessageLabel;
        private DevExpress.XtraBars.BarSubItem _fileMenu;
        private DevExpress.XtraBars.BarSubItem _helpMenu;
        private DevExpress.XtraBars.BarButtonItem _settingsMenuItem;
        private DevExpress.XtraBars.BarButtonItem _plantProjectSetupMenuItem;
        private DevExpress.XtraBars.BarButtonItem _exitMenuItem;
        private DevExpress.XtraBars.BarButtonItem _helpMenuItem;

        /// <summary>
        /// The order of these calls matters. Controls exist only after InitializeComponent, the
        /// execution service needs the resolver, and ConfigureBatchNameButtons must create the name
        /// buttons before LoadBatchConfigurations enables them. The static language event is
        /// removed before being added so it is never attached twice, and OnFormClosing removes it
        /// again.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            Localize();
            InitializeMenuIcons();

            PlantToolResources.PlantToolsLanguageChanged -= OnCurrentLanguageChanged;
            PlantToolResources.PlantToolsLanguageChanged += OnCurrentLanguageChanged;

            _batchExecutionService = new BatchExecutionService(_variableResolver);

            InitializeWorkspaceManager();

            Icon = PlantToolsResources.ApplicationIconPB;

            ConfigureBatchNameButtons();
            InitializeProjectCombo();
            InitializeDrawingTrees();
            LoadBatchConfigurations();
            // Execute starts disabled. Only UpdateExecuteButtonState enables it, and every
            // selection change calls that method.
            btnExecute.Enabled = false;
            btnExecute.Click += OnExecuteButtonClick;
            UpdateExecuteButtonState();

            // Save workspace on exit
            FormClosing += OnFormClosing;

            HelpRequested += OnMainForm_HelpRequested;
            HelpButtonClicked += OnMainForm_HelpButtonClicked;

            UpdateStatusBar();
            SetStatusMessage(null);

            // Remove temp profiles left behind by cloud tab closures from previous sessions
            CloudCliConsole.CleanOrphanedTempProfiles();
        }

        /// <summary>
        /// The title shows the configured AutoCAD version and the framework name in the form
        /// "&lt;app name&gt; (&lt;version name&gt;, &lt;framework&gt;)". OnSettingsMenuItem_Click
        /// calls this again because the settings dialog can change the version.
        /// </summary>
        private void SetDialogTitle()
        {
            var acadVersion = AutoCADVersionHelper.GetAutoCADVersionDisplayName(PlantBatchSettings.AutoCADVersion);
            var platform = GetCurrentPlatform();
            Text = $"{PlantToolsResources.ApplicationPB_Name} ({acadVersion}, {platform})";
        }

        /// <summary>
        /// Reads this assembly's TargetFrameworkAttribute. Returns "Unknown" when the attribute is
        /// absent or has no display name.
        /// </summary>
        private string GetCurrentPlatform()
        {
            var assembly = GetType().Assembly;
            var platform = "Unknown";
            var attributes = assembly.GetCustomAttributes(typeof(TargetFrameworkAttribute), true);
            if (attributes.Length > 0)
            {
                platform = ((TargetFrameworkAttribute)attributes.First()).FrameworkDisplayName ?? platform;
            }
            return platform;
        }

        /// <summary>
        /// Sets every visible caption from the resources. It runs at startup and again on each
        /// language change, so the captions written in InitializeComponent are only defaults.
        /// </summary>
        private void Localize()
        {
            SetDialogTitle();
            grpProjectDrawings.Text = PlantToolsResources.PB_ProjectAndDrawings;
            lblProject.Text = PlantToolsResources.Project;
            lblCategories.Text = PlantToolsResources.General_Categories;
            chkPnid.Properties.Caption = PlantToolsResources.PID;
            chk3d.Properties.Caption = PlantToolsResources.General_Category3D;
            chkOrtho.Properties.Caption = PlantToolsResources.General_CategoryOrtho;
            chkIso.Properties.Caption = PlantToolsResources.General_CategoryIso;
            tabProjects.Text = PlantToolsResources.Projects;
            treeListColumnProjects.Caption = PlantToolsResources.NameColumn;
            tabDrawings.Text = PlantToolsResources.Drawings;
            treeListColumnDrawings.Caption = PlantToolsResources.NameColumn;
            grpBatchConfiguration.Text = PlantToolsResources.PB_BatchConfigurationName;
            lblName.Text = PlantToolsResources.Name;
            btnExecute.Text = PlantToolsResources.PB_Execute;
            btnClose.Text = PlantToolsResources.Close;
            statusBar.Text = PlantToolsResources.PB_StatusBarText;
            statusBar.BarName = PlantToolsResources.PB_StatusBarText;
            _fileMenu.Caption = PlantToolsResources.File;
            _settingsMenuItem.Caption = PlantToolsResources.SettingsText;
            _plantProjectSetupMenuItem.Caption = PlantToolsResources.PlantProjectSetup_Text;
            _exitMenuItem.Caption = PlantToolsResources.ExitText;
            _helpMenu.Caption = PlantToolsResources.HelpText;
            _helpMenuItem.Caption = PlantToolsResources.HelpText;
        }

        /// <summary>
        /// Routes clicks on the name box buttons by their Tag string. The tags are the ones given
        /// in BuildDefaultBatchNameButtons and BuildEditModeButtons, so a changed tag silently
        /// stops its button from doing anything.
        /// </summary>
        private void OnButtonEditButtonClick(object sender, ButtonPressedEventArgs e)
        {
            switch (e.Button.Tag as string)
            {
                case "Delete":
                    OnDeleteButtonClick(sender, EventArgs.Empty);
                    break;
                case "Edit":
                    OnEditButtonClick(sender, EventArgs.Empty);
                    break;
                case "Copy":
                    OnCopyButtonClick(sender, EventArgs.Empty);
                    break;
                case "Rename":
                    OnRenameButtonClick(sender, EventArgs.Empty);
                    break;
                case "Add":
                    OnAddButtonClick(sender, EventArgs.Empty);
                    break;
                case "DropDown":
                    // OnBatchNameButtonPressed has already opened the popup on mouse-down, and
                    // handling the click as well would toggle it closed. The flag is consumed and
                    // the click ignored.
                    if (_dropDownShownOnMouseDown)
                    {
                        _dropDownShownOnMouseDown = false;
                        break;
                    }
                    OnDropDownButtonClick(sender, EventArgs.Empty);
                    break;
                case "ConfirmEdit":
                    OnConfirmEditButtonClick();
                    break;
                case "CancelEdit":
                    OnCancelEditButtonClick();
                    break;
            }
        }

        /// <summary>
        /// Builds the default buttons and wires the name combo. Any change of the edit value
        /// re-evaluates the buttons, Execute and the conflict colour. QueryPopUp blocks popups that
        /// did not come through TryShowBatchConfigurationPopup, and the popup width follows the
        /// control width.
        /// </summary>
        private void ConfigureBatchNameButtons()
        {
            BuildDefaultBatchNameButtons();

            // Read before any validation colours the box, so it holds the untouched background.
            _defaultBatchNameBackColor = txtBatchConfigName.BackColor;

            txtBatchConfigName.ButtonPressed += OnBatchNameButtonPressed;
            txtBatchConfigName.ButtonClick += OnButtonEditButtonClick;
            txtBatchConfigName.SelectedIndexChanged += OnBatchConfigNameSelectedIndexChanged;
            txtBatchConfigName.EditValueChanged += (_, _) =>
            {
                UpdateBatchNameButtons();
                UpdateExecuteButtonState();
                UpdateBatchNameValidationState();
            };
            txtBatchConfigName.QueryPopUp += OnBatchNameQueryPopUp;
            txtBatchConfigName.MouseDoubleClick += OnBatchConfigNameMouseDoubleClick;
            txtBatchConfigName.SizeChanged += (_, _) => UpdateBatchNamePopupSize();
            txtBatchConfigName.ShowToolTips = true;
            UpdateBatchNamePopupSize();
        }

        private void OnBatchNameButtonPressed(object sender, ButtonPressedEventArgs e)
        {
            // Only the drop-down button acts on press. The other buttons act on click through
            // OnButtonEditButtonClick.
            if (!string.Equals(e.Button.Tag as string, "DropDown", StringComparison.Ordinal))
            {
                return;
            }

            // Show the popup during the mouse-down (not on click) so the popup
            // closes without re-opening when the user clicks the button again.
            _dropDownShownOnMouseDown = TryShowBatchConfigurationPopup();
        }

        /// <summary>
        /// While a double click is being suppressed, the selection change it caused is undone by
        /// restoring the name saved in OnBatchConfigNameMouseDoubleClick. Setting EditValue raises
        /// this handler again, now unsuppressed, and that second call updates the buttons. Without
        /// suppression, the buttons and Execute are updated directly.
        /// </summary>
        private void OnBatchConfigNameSelectedIndexChanged(object sender, EventArgs e)
        {
            if (_suppressBatchConfigSelectionChange)
            {
                _pendingDoubleClickReset = false;
                var restoredName = _batchConfigurationNameBeforeDoubleClick;
                ResetBatchNameDoubleClickSuppression();

                if (!string.IsNullOrWhiteSpace(restoredName) && !string.Equals(txtBatchConfigName.Text, restoredName, StringComparison.Ordinal))
                {
                    txtBatchConfigName.EditValue = restoredName;
                    return;
                }
            }

            UpdateBatchNameButtons();
            UpdateExecuteButtonState();
        }

        /// <summary>
        /// Saves the current name and arms the suppression, then marks the DevExpress mouse args as
        /// handled. The reset is posted with BeginInvoke, so it runs after the messages already
        /// queued, including any selection change caused by the double click.
        /// </summary>
        private void OnBatchConfigNameMouseDoubleClick(object sender, MouseEventArgs e)
        {
            _batchConfigurationNameBeforeDoubleClick = txtBatchConfigName.Text;
            _suppressBatchConfigSelectionChange = true;
            _pendingDoubleClickReset = true;

            if (DXMouseEventArgs.GetMouseArgs(e) is { } dxArgs)
            {
                dxArgs.Handled = true;
            }

            // Clear the double-click suppression after the edit has settled.
            BeginInvoke(new Action(() =>
            {
                if (_pendingDoubleClickReset)
                {
                    ResetBatchNameDoubleClickSuppression();
                }
            }));
        }

        /// <summary>
        /// Clears all three double-click fields together so a stale saved name cannot be restored
        /// later.
        /// </summary>
        private void ResetBatchNameDoubleClickSuppression()
        {
            _suppressBatchConfigSelectionChange = false;
            _batchConfigurationNameBeforeDoubleClick = null;
            _pendingDoubleClickReset = false;
        }

        /// <summary>
        /// Sets up the project combo for custom drawing. Text editing is hidden,
        /// OnProjectCustomDrawItem paints the items, and the popup receives its tooltip controller
        /// when it opens. Icon position 0 is the cloud icon, chosen by AutoCAD version and colour
        /// scheme, and position 1 is Vault; GetProjectImageIndex relies on this order.
        /// </summary>
        private void InitializeProjectCombo()
        {
            cmbProject.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            cmbProject.ShowToolTips = true;
            cmbProject.Properties.ShowToolTipForTrimmedText = DevExpress.Utils.DefaultBoolean.True;
            cmbProject.Properties.NullText = string.Empty;
            cmbProject.SelectedIndexChanged += OnProjectSelectionChanged;
            cmbProject.Properties.DrawItem += OnProjectCustomDrawItem;
            cmbProject.Popup += OnProjectComboPopup;

            _projectToolTipController = new ToolTipController();
            _projectToolTipController.GetActiveObjectInfo += OnProjectToolTipController_GetActiveObjectInfo;

            _projectIcons = new ImageCollection
            {
                ImageSize = new Size(16, 16)
            };
            // For version values of 2027 and above, the colour scheme comes from the preferred
            // skin when running inside the exe, otherwise from AutoCAD. A Dark scheme selects
            // Forma_16x16 and any other scheme selects Forma_16x16_Dark. Older versions use the
            // collaboration-cloud icon.
            _projectIcons.AddImage(((int)PlantBatchSettings.AutoCADVersion >= 2027
                ? (AllModuleSettings.IsInsideExe ? ColorSchemeExtension.GetColorSchemeFromSkinName(SkinStyleManager.Instance.PreferedSkin) : FenroNor.AcPlant.AcadColorSchemeUtils.GetAutocadColorScheme()) == FenroNor.AcPlantCommon.ColorScheme.Dark
                    ? PlantToolsResources.Forma_16x16
                    : PlantToolsResources.Forma_16x16_Dark
                : PlantToolsResources.AutodeskCollaborationCloud_16x16));
            _projectIcons.AddImage(PlantToolsResources.Vault);
            cmbProject.Properties.SmallImages = _projectIcons;

            LoadProjectsFromRegistry();
        }

        /// <summary>
        /// Sets both trees up alike for row multi-select, then sets them apart. treeProjects has no
        /// checkboxes, while treeDrawings has recursive checkboxes and an always-visible find panel
        /// that searches the Name column. _drawingCategories pairs each category title with the
        /// .dcf database it reads from the project folder and with its checkbox.
        /// </summary>
        private void InitializeDrawingTrees()
        {
            _treeIcons = new ImageCollection
            {
                ImageSize = new Size(16, 16)
            };
            // The order of these AddImage calls fixes the tree icon positions named by the
            // TreeIcon constants.
            _treeIcons.AddImage(PlantToolsResources.PPM_Tree_FolderImage);
            _treeIcons.AddImage(PlantToolsResources.DrawingDataImage);
            _treeIcons.AddImage(PlantToolsResources.PPM_Tree_PIDCategoryImage);
            _treeIcons.AddImage(PlantToolsResources.PPM_Tree_P3DCategoryImage);
            _treeIcons.AddImage(PlantToolsResources.PPM_Tree_OrthoCategoryImage);
            _treeIcons.AddImage(PlantToolsResources.PPM_Tree_IsoCategoryImage);
            _treeIcons.AddImage(PlantToolsResources.PPM_Tree_PipeLine);
            _treeIcons.AddImage(PlantToolsResources.PPM_Tree_IsoStyleImage);
            _treeIcons.AddImage(PlantToolsResources.PPM_Tree_DrawingImage_Locked);

            foreach (var treeList in new[] { treeProjects, treeDrawings })
            {
                treeList.OptionsBehavior.Editable = false;
                treeList.OptionsSelection.EnableAppearanceFocusedCell = false;
                treeList.OptionsSelection.MultiSelect = true;
                treeList.OptionsSelection.MultiSelectMode = TreeListMultiSelectMode.RowSelect;
                treeList.OptionsView.ShowHorzLines = false;
                treeList.OptionsView.ShowVertLines = false;
                treeList.OptionsView.ShowIndicator = false;
                treeList.OptionsView.ShowColumns = false;
                treeList.SelectImageList = _treeIcons;
            }

            treeProjects.OptionsBehavior.AllowRecursiveNodeChecking = false;
            treeProjects.OptionsView.ShowCheckBoxes = false;
            treeDrawings.OptionsBehavior.AllowRecursiveNodeChecking = true;
            treeDrawings.OptionsView.ShowCheckBoxes = true;
            treeDrawings.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            treeDrawings.OptionsFilter.ExpandNodesOnFiltering = true;
            treeDrawings.OptionsFilter.ShowAllValuesInFilterPopup = true;
            treeDrawings.OptionsFind.AllowIncrementalSearch = true;
            treeDrawings.OptionsFind.AlwaysVisible = true;
            treeDrawings.OptionsFind.ExpandNodesOnIncrementalSearch = true;
            treeDrawings.OptionsFind.FindMode = DevExpress.XtraTreeList.FindMode.FindClick;
            treeDrawings.OptionsFind.ShowClearButton = false;
            treeDrawings.OptionsFind.ShowCloseButton = false;
            treeDrawings.OptionsFind.ShowFindButton = false;
            treeDrawings.OptionsFind.FindFilterColumns = "Name";
            treeDrawings.OptionsMenu.EnableColumnMenu = false;
            treeDrawings.OptionsMenu.EnableFooterMenu = false;
            treeDrawings.OptionsMenu.ShowExpandCollapseItems = false;
            treeDrawings.OptionsNavigation.MoveOnEdit = false;
            treeDrawings.OptionsSelection.KeepSelectedOnClick = false;
            treeDrawings.OptionsSelection.MultiSelect = true;
            treeDrawings.OptionsSelection.MultiSelectMode = TreeListMultiSelectMode.CellSelect;
            treeDrawings.OptionsSelection.UseIndicatorForSelection = true;
            treeDrawings.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.RowFocus;
            treeDrawings.OptionsView.ShowBandsMode = DevExpress.Utils.DefaultBoolean.False;
            treeDrawings.OptionsView.ShowFilterPanelMode = DevExpress.XtraTreeList.ShowFilterPanelMode.Never;
            treeDrawings.SearchText = string.Empty;
            treeDrawings.UseOnOffToggle = false;

            panelDrawings.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            panelDrawings.Padding = new Padding(2);

            _drawingCategories = new List<DrawingCategory>
            {
                new(PlantToolsResources.General_CategoryPID, "ProcessPower.dcf", chkPnid),
                new(PlantToolsResources.General_Category3D, "Piping.dcf", chk3d),
                new(PlantToolsResources.General_CategoryOrtho, "Ortho.dcf", chkOrtho),
                new(PlantToolsResources.General_CategoryIso, "Iso.dcf", chkIso)
            };

            // Each checkbox change rebuilds both trees, except while command-line options are
            // being applied.
            foreach (var category in _drawingCategories)
            {
                category.CheckBox.CheckedChanged += (_, _) =>
                {
                    if (_applyingCommandLineOptions) return;
                    BuildDrawingTrees();
                    UpdateExecuteButtonState();
                };
            }

            // Ticking or unticking a drawing may change whether Execute is allowed.
            treeDrawings.AfterCheckNode += (_, _) => UpdateExecuteButtonState();
        }

        /// <summary>
        /// Rebuilds _recentProjects from the project service's recent paths. Each project is named
        /// from its file, or from the fallback name derived from its path when the file gives none.
        /// A selectProjectPath matching a recent entry (ignoring case) becomes the selection;
        /// otherwise PopulateProjectComboItems keeps the previous current project if it is still
        /// listed.
        /// </summary>
        private void LoadProjectsFromRegistry(string selectProjectPath = null)
        {
            var paths = _projectService.GetRecentProjectPaths();

            _recentProjects.Clear();
            foreach (var path in paths)
            {
                var projectName = PlantBatch.Services.ProjectUtilities.TryReadProjectName(path) ?? PlantBatch.Services.ProjectUtilities.GetFallbackProjectName(path);
                _recentProjects.Add(new ProjectComboItem(projectName, path));
            }

            ProjectComboItem targetProject = null;
            if (!string.IsNullOrWhiteSpace(selectProjectPath))
            {
                targetProject = _recentProjects.FirstOrDefault(p => string.Equals(p.Path, selectProjectPath, StringComparison.OrdinalIgnoreCase));
            }

            PopulateProjectComboItems(targetProject);
        }

        /// <summary>
        /// Clears and refills the combo between BeginUpdate and EndUpdate. Four fixed entries come
        /// first, with ProjectItemType values. Then comes one entry per recent project, whose value
        /// is its ProjectComboItem and whose description is its path. OnProjectSelectionChanged
        /// tells the two kinds apart by the type of the value.
        /// </summary>
        private void PopulateProjectComboItems(ProjectComboItem selectProject = null)
        {
            var items = cmbProject.Properties.Items;
            items.BeginUpdate();
            try
            {
                items.Clear();

                // An image index of -1 means no icon; 0 and 1 are positions in _projectIcons.
                items.Add(new ImageComboBoxItem(PlantToolsResources.OpenMruProject, ProjectItemType.OpenProject, -1));
                items.Add(new ImageComboBoxItem(PlantToolsResources.PPM_OpenCollaborationProject, ProjectItemType.OpenCollaboration, 0));
                items.Add(new ImageComboBoxItem(PlantToolsResources.PPM_OpenVaultProject, ProjectItemType.OpenVault, 1));
                items.Add(new ImageComboBoxItem(string.Empty, ProjectItemType.Divider, -1));

                foreach (var recent in _recentProjects)
                {
                    var imageIndex = GetProjectImageIndex(recent.Path);
                    var item = new ImageComboBoxItem(recent.DisplayText, recent, imageIndex)
                    {
                        Description = recent.Path
                    };

                    items.Add(item);
                }
            }
            finally
            {
                items.EndUpdate();
            }

            // Without an explicit selection, the entry whose path matches the current project is
            // selected. If neither exists the current project is cleared, so a project that drops
            // out of the reloaded list is deselected.
            var selected = selectProject
                          ?? _recentProjects.FirstOrDefault(p => _currentProject != null && string.Equals(p.Path, _currentProject.Path, StringComparison.OrdinalIgnoreCase));

            if (selected != null)
            {
                _currentProject = selected;
                cmbProject.EditValue = selected;
            }
            else
            {
                _currentProject = null;
                cmbProject.EditValue = null;
            }
        }

        /// <summary>
        /// Dispatches on the selected value. The command entries run their dialogs, restoring the
        /// previous project first, and a recent project is selected and moved to the top of the
        /// recent list. The guard flag is reset in finally, only after the awaited collaboration
        /// flow has ended, so combo changes during that flow are ignored.
        /// </summary>
        [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity")]
        private async void OnProjectSelectionChanged(object sender, EventArgs e)
        {
            if (_handlingProjectSelection)
            {
                return;
            }

            _handlingProjectSelection = true;
            try
            {
                switch (cmbProject.EditValue)
                {
                    case ProjectItemType.OpenProject:
                        HandleOpenProjectSelection();
                        break;
                    case ProjectItemType.OpenCollaboration:
                        await HandleOpenCollaborationSelection();
                        break;
                    case ProjectItemType.OpenVault:
                        HandleOpenVaultSelection();
                        break;
                    case ProjectItemType.Divider:
                        ResetProjectSelection();
                        break;
                    case ProjectComboItem item:
                        SelectProject(item, updateMruList: true);
                        break;
                }
            }
            finally
            {
                _handlingProjectSelection = false;
            }
        }

        /// <summary>
        /// With updateMruList, the path is recorded as recent, the combo is rebuilt and the item is
        /// looked up again so EditValue refers to the instance now in the combo. Setting EditValue
        /// raises the combo event, which the caller's guard suppresses. The trees are then rebuilt
        /// for the new project.
        /// </summary>
        private void SelectProject(ProjectComboItem projectItem, bool updateMruList)
        {
            if (updateMruList)
            {
                _projectService.AddProjectToRecent(projectItem.Path);
                LoadProjectsFromRegistry(projectItem.Path);
                projectItem = _recentProjects.FirstOrDefault(p => string.Equals(p.Path, projectItem.Path, StringComparison.OrdinalIgnoreCase)) ?? projectItem;
            }

            _currentProject = projectItem;
            cmbProject.EditValue = projectItem;
            BuildDrawingTrees();
            UpdateExecuteButtonState();
        }

        /// <summary>
        /// Puts the combo back on the active project, for example after the user picked a command
        /// entry or the divider, neither of which is a project.
        /// </summary>
        private void ResetProjectSelection()
        {
            cmbProject.EditValue = _currentProject;
        }

        /// <summary>
        /// A cancelled dialog restores the previous selection. Otherwise the file is added to the
        /// recents and the list is reloaded. If the reloaded list contains the file, SelectProject
        /// selects it and rebuilds the trees. If not, an item is inserted locally at the top and
        /// only shown as selected.
        /// </summary>
        private void HandleOpenProjectSelection()
        {
            var projectFile = ShowProjectFileDialog();
            if (string.IsNullOrWhiteSpace(projectFile))
            {
                ResetProjectSelection();
                return;
            }

            var displayName = PlantBatch.Services.ProjectUtilities.TryReadProjectName(projectFile) ?? PlantBatch.Services.ProjectUtilities.GetFallbackProjectName(projectFile);
            _projectService.AddProjectToRecent(projectFile);

            LoadProjectsFromRegistry(projectFile);

            var selectedItem = _recentProjects.FirstOrDefault(p => string.Equals(p.Path, projectFile, StringComparison.OrdinalIgnoreCase));
            if (selectedItem == null)
            {
                selectedItem = new ProjectComboItem(displayName, projectFile);
                _recentProjects.Insert(0, selectedItem);
                PopulateProjectComboItems(selectedItem);
            }
            else
            {
                SelectProject(selectedItem, updateMruList: false);
            }
        }

        /// <summary>
        /// Restores the combo first so it does not keep showing the command entry. The main window
        /// is disabled through Win32 while the dialog and the awaited download keep the message
        /// loop running. The process id identifies this app's console session, which finally closes
        /// on every path. A download happens only when all three names are returned.
        /// </summary>
        private async Task HandleOpenCollaborationSelection()
        {
            ResetProjectSelection();

            if (!CloudCliConsole.IsCloudSupportingAutoCADInstalled())
            {
                AppDialogs.ShowAutoCADNotInstalledDialog();
                return;
            }

            EnableWindow(Handle, false);
            var app = Process.GetCurrentProcess();
#pragma warning disable CA1031
            try
            {
                var acadVersion = PlantBatchSettings.AutoCADVersion;
                CloudCliConsole.CLIFileWatcherIcon = Icon;
                CloudCliConsole.CLIFileWatcherSkin = LookAndFeel.SkinName;
                using var dialog = OpenCollaborationProjectDialog.Create(app.Id, acadVersion);
                dialog.OperationStarted += (_, operation) => { WaitFormHelper.ShowWaitForm(dialog, operation); };
                dialog.OperationCompleted += (_, operation) => { WaitFormHelper.CloseWaitForm(); };
                var dialogResult = dialog.ShowDialog(this);
                if (dialogResult is DialogResult.OK && !string.IsNullOrEmpty(dialog.A360HubName) && !string.IsNullOrEmpty(dialog.A360ProjectName) && !string.IsNullOrEmpty(dialog.DocProjectName))
                {
                    WaitFormHelper.ShowWaitForm(this, PlantToolsResources.PlantCloud_DownloaingPlantProject);
                    // The download returns the local project file path. An empty result leaves the
                    // selection as it was.
                    var projectFilePath = await CloudCliConsole.DownloadProject(app.Id, dialog.A360HubName, dialog.A360ProjectName, dialog.DocProjectName); // *.xml file
                    WaitFormHelper.CloseWaitForm();

                    if (!string.IsNullOrEmpty(projectFilePath))
                    {
                        // Position 0 marks the project as cloud before SelectProject rebuilds the
                        // combo, so its icon is right without classifying the file.
                        _projectImageIndices[projectFilePath] = 0;
                        var displayName = PlantBatch.Services.ProjectUtilities.TryReadProjectName(projectFilePath) ?? PlantBatch.Services.ProjectUtilities.GetFallbackProjectName(projectFilePath);
                        var selectedItem = new ProjectComboItem(displayName, projectFilePath);
                        SelectProject(selectedItem, updateMruList: true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and shown. The wait form is closed here because the
                // exception may have skipped the close above.
                Log.Error(ex.Message, ex);
                WaitFormHelper.CloseWaitForm();
                AppDialogs.ShowError(ex);
            }
            finally
            {
                CloudCliConsole.Close(app.Id);
                EnableWindow(Handle, true);
            }
#pragma warning restore CA1031
        }

        /// <summary>
        /// Follows the collaboration handler for Vault. A successful dialog yields a project file
        /// path, which is stored with icon position 1 and selected as a recent project.
        /// </summary>
        private void HandleOpenVaultSelection()
        {
            ResetProjectSelection();

            if (!CloudCliConsole.IsCloudSupportingAutoCADInstalled())
            {
                AppDialogs.ShowAutoCADNotInstalledDialog();
                return;
            }

            EnableWindow(Handle, false);
            var app = Process.GetCurrentProcess();
#pragma warning disable CA1031
            try
            {
                var acadVersion = PlantBatchSettings.AutoCADVersion;
                CloudCliConsole.CLIFileWatcherIcon = Icon;
                CloudCliConsole.CLIFileWatcherSkin = LookAndFeel.SkinName;
                using var dlg = OpenVaultProjectDialog.Create(app.Id, acadVersion);
                dlg.OperationStarted += (_, operation) => {WaitFormHelper.ShowWaitForm(dlg, operation); };
                dlg.OperationCompleted += (_, operation) => {WaitFormHelper.CloseWaitForm(); };
                var dialogResult = dlg.ShowDialog(this);
                if (dialogResult is DialogResult.OK && !string.IsNullOrEmpty(dlg.ResultingProjectFilePath))
                {
                    _projectImageIndices[dlg.ResultingProjectFilePath] = 1;
                    var displayName = PlantBatch.Services.ProjectUtilities.TryReadProjectName(dlg.ResultingProjectFilePath) ?? PlantBatch.Services.ProjectUtilities.GetFallbackProjectName(dlg.ResultingProjectFilePath);
                    var selectedItem = new ProjectComboItem(displayName, dlg.ResultingProjectFilePath);
                    SelectProject(selectedItem, updateMruList: true);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                AppDialogs.ShowError(ex);
            }
            finally
            {
                CloudCliConsole.Close(app.Id);
                EnableWindow(Handle, true);
            }
#pragma warning restore CA1031
        }

        /// <summary>
        /// Paints each combo entry. The divider is drawn as a one-pixel line across the middle,
        /// inset 2 pixels. Other entries get the icon 4 pixels from the left, centred vertically,
        /// and the text 6 pixels after it. Entries without an icon keep the same space, so all text
        /// lines up. Example: bounds from x=0 to 300 with a 16-pixel icon put the text at x=26 with
        /// width 270.
        /// </summary>
        private void OnProjectCustomDrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            // Paint base background
            e.Appearance.DrawBackground(e.Cache, e.Bounds);

            if (e.Item is ImageComboBoxItem currentComboItem && currentComboItem.Value is ProjectItemType currentType)
            {
                if (currentType == ProjectItemType.Divider)
                {
                    var y = e.Bounds.Top + e.Bounds.Height / 2;
                    e.Cache.DrawLine(new Point(e.Bounds.Left + 2, y), new Point(e.Bounds.Right - 2, y), e.Appearance.GetForeColor(), 1);
                    e.Handled = true;
                    return;
                }
            }

            var textRect = e.Bounds;
            textRect.Inflate(-4, 0);

            // Resolve image index and display text
            int imageIndex = -1;
            var displayText = string.Empty;

            if (e.Item is ImageComboBoxItem cbItem)
            {
                imageIndex = cbItem.ImageIndex;
                // Recent projects show DisplayText. Command entries fall back through the
                // description, the value's text and the item's text.
                displayText = cbItem.Value is ProjectComboItem proj
                    ? proj.DisplayText
                    : (cbItem.Description ?? cbItem.Value?.ToString() ?? cbItem.ToString() ?? string.Empty);
            }

            // Draw icon
            if (imageIndex >= 0 && _projectIcons != null && imageIndex < _projectIcons.Images.Count)
            {
                var img = _projectIcons.Images[imageIndex];
                var imgPt = new Point(e.Bounds.Left + 4, e.Bounds.Top + (e.Bounds.Height - img.Height) / 2);
                e.Cache.DrawImage(img, imgPt);
                textRect.X = imgPt.X + img.Width + 6;
                textRect.Width = e.Bounds.Right - textRect.X - 4;
            }
            else
            {
                var iw = _projectIcons?.ImageSize.Width ?? 16;
                textRect.X = e.Bounds.Left + 4 + iw + 6;
                textRect.Width = e.Bounds.Right - textRect.X - 4;
            }

            e.Cache.DrawString(displayText, e.Appearance.Font, e.Appearance.GetForeBrush(e.Cache), textRect, e.Appearance.GetStringFormat());

            // Draws a focus rectangle on the highlighted entry, because the default painting is
            // replaced.
            if (e.State.HasFlag(DrawItemState.Selected))
            {
                ControlPaint.DrawFocusRectangle(e.Cache.Graphics, e.Bounds);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Returns the icon position for a project path: -1 for an empty path, the cached value if
        /// known, and otherwise 0 for Cloud, 1 for Vault and -1 for any other type from
        /// GetProjectType. The result is cached per path ignoring case, a -1 included, so a path is
        /// classified once unless a download handler overwrites its entry.
        /// </summary>
        [SuppressMessage("Performance", "CA1853:Unnecessary call to 'Dictionary.ContainsKey(key)'")]
        private int GetProjectImageIndex(string projectPath)
        {
            if (string.IsNullOrWhiteSpace(projectPath))
            {
                return -1;
            }

            if (_projectImageIndices.TryGetValue(projectPath, out var cachedIndex))
            {
                return cachedIndex;
            }

            var projectType = PlantBatch.Services.ProjectUtilities.GetProjectType(projectPath);
            cachedIndex = projectType switch
            {
                ProjectType.Cloud => 0,
                ProjectType.Vault => 1,
                _ => -1
            };

            _projectImageIndices[projectPath] = cachedIndex;

            return cachedIndex;
        }

        /// <summary>
        /// The popup list is not exposed publicly, so the non-public PopupForm property is read by
        /// reflection to attach the tooltip controller. If the property cannot be found, the lookup
        /// yields null and the list shows no tooltips.
        /// </summary>
        private void OnProjectComboPopup(object sender, EventArgs e)
        {
            var prop = typeof(PopupBaseEdit).GetProperty("PopupForm", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (prop?.GetValue(cmbProject) is DevExpress.XtraEditors.Popup.PopupListBoxForm popup)
            {
                popup.ListBox.ToolTipController = _projectToolTipController;
            }
        }

        /// <summary>
        /// Maps the hovered row back to the combo item by its index. Only recent-project entries
        /// with a path get a tooltip, and its text is that path.
        /// </summary>
        private void OnProjectToolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.SelectedControl is DevExpress.XtraEditors.Popup.PopupListBox lb)
            {
                var index = lb.IndexFromPoint(e.ControlMousePosition);
                if (index >= 0 && lb.OwnerEdit is DevExpress.XtraEditors.ImageComboBoxEdit comboBoxEdit)
                {
                    var listItem = comboBoxEdit.Properties.Items[index];

                    var projectComboItem = listItem.Value as ProjectComboItem;
                    if (projectComboItem != null && !string.IsNullOrWhiteSpace(projectComboItem.Path))
                    {
                        e.Info = new ToolTipControlInfo(listItem, projectComboItem.Path);
                    }
                }
            }
        }

        private string ShowProjectFileDialog() => AppDialogs.ShowProjectFileDialog(this);

        /// <summary>
        /// The tags set here are the keys that OnButtonEditButtonClick and
        /// SetBatchNameDefaultButton look for.
        /// </summary>
        private static EditorButton CreateButton(ButtonPredefines kind, string tag, string toolTip = null)
        {
            return new EditorButton(kind)
            {
                Tag = tag,
                ToolTip = toolTip
            };
        }

        /// <summary>
        /// Glyph skinning is turned off so the resource image keeps its own colours.
        /// </summary>
        private static EditorButton CreateEditButton()
        {
            var button = new EditorButton(ButtonPredefines.Glyph)
            {
                Tag = "Edit",
                ToolTip = PlantToolsResources.PB_ButtonToolTipEditConfiguration
            };
            button.ImageOptions.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.False;
            button.ImageOptions.Image = PlantToolsResources.btnEdit;
            return button;
        }

        private static EditorButton CreateCopyButton()
        {
            var button = new EditorButton(ButtonPredefines.Glyph)
            {
                Tag = "Copy",
                ToolTip = PlantToolsResources.PB_ButtonToolTipCopyConfiguration
            };
            button.ImageOptions.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.False;
            button.ImageOptions.Image = PlantToolsResources.btnCopy;
            return button;
        }

        private static EditorButton CreateRenameButton()
        {
            var button = new EditorButton(ButtonPredefines.Glyph)
            {
                Tag = "Rename",
                ToolTip = PlantToolsResources.PB_ButtonToolTipRenameConfiguration
            };
            button.ImageOptions.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.False;
            button.ImageOptions.Image = PlantToolsResources.btnRename;
            return button;
        }

        /// <summary>
        /// Returns the name box to selection mode. It leaves edit mode, hides the text editor and
        /// disables the built-in drop-down, so only code opens the popup, then recreates the
        /// buttons. Delete, edit, copy and rename stay disabled until UpdateBatchNameButtons sees a
        /// name; add and drop-down start enabled.
        /// </summary>
        private void BuildDefaultBatchNameButtons()
        {
            _batchConfigurationEditMode = BatchConfigurationEditMode.None;
            _batchConfigurationSourceName = null;
            _confirmEditButton = null;
            _cancelEditButton = null;
            txtBatchConfigName.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            txtBatchConfigName.Properties.ShowDropDown = ShowDropDown.Never;

            var buttons = txtBatchConfigName.Properties.Buttons;
            buttons.Clear();

            _deleteButton = CreateButton(ButtonPredefines.Delete, "Delete", PlantToolsResources.PB_ButtonToolTipDeleteConfiguration);
            _deleteButton.Enabled = false;
            buttons.Add(_deleteButton);

            _editButton = CreateEditButton();
            _editButton.Enabled = false;
            buttons.Add(_editButton);
            
            _copyButton = CreateCopyButton();
            _copyButton.Enabled = false;
            buttons.Add(_copyButton);

            _renameButton = CreateRenameButton();
            _renameButton.Enabled = false;
            buttons.Add(_renameButton);

            _addButton = CreateButton(ButtonPredefines.Plus, "Add", PlantToolsResources.PB_ButtonToolTipCreateConfiguration);
            buttons.Add(_addButton);

            _dropDownButton = CreateButton(ButtonPredefines.Combo, "DropDown");
            buttons.Add(_dropDownButton);
            SetBatchNameDefaultButton(_dropDownButton);
        }

        /// <summary>
        /// Replaces all buttons with confirm and cancel, and clears the default-button flag on both
        /// of them.
        /// </summary>
        private void BuildEditModeButtons()
        {
            var buttons = txtBatchConfigName.Properties.Buttons;
            buttons.Clear();

            var cancelCaption = PlantToolsResources.Cancel;

            _confirmEditButton = CreateButton(ButtonPredefines.OK, "ConfirmEdit", PlantToolsResources.PB_ButtonToolTipSaveNewName);
            _cancelEditButton = CreateButton(ButtonPredefines.Close, "CancelEdit", cancelCaption);

            buttons.Add(_confirmEditButton);
            buttons.Add(_cancelEditButton);
            SetBatchNameDefaultButton(null);
        }

        /// <summary>
        /// Marks as default every button that is the same object as defaultButton or shares its
        /// non-null Tag. Passing null clears the flag on every button.
        /// </summary>
        private void SetBatchNameDefaultButton(EditorButton defaultButton)
        {
            var buttons = txtBatchConfigName.Properties.Buttons;
            for (var i = 0; i < buttons.Count; i++)
            {
                buttons[i].IsDefaultButton = ReferenceEquals(buttons[i], defaultButton) ||
                                              (defaultButton != null && defaultButton.Tag != null && Equals(buttons[i].Tag, defaultButton.Tag));
            }
        }

        /// <summary>
        /// Reloads from storage before deleting, so the removal applies to the stored list rather
        /// than to the in-memory copy. A name with no match (ignoring case) does nothing. Otherwise
        /// the box is cleared and the reload updates the combo, the buttons and Execute.
        /// </summary>
        private void OnDeleteButtonClick(object sender, EventArgs e)
        {
            var selectedName = txtBatchConfigName.Text;
            if (string.IsNullOrWhiteSpace(selectedName))
            {
                return;
            }

            _configurations = BatchConfigurationStorage.LoadConfigurations();
            var selected = _configurations.FirstOrDefault(c => string.Equals(c.Name, selectedName, StringComparison.OrdinalIgnoreCase));

            if (selected == null)
            {
                return;
            }

            _configurations.Remove(selected);
            BatchConfigurationStorage.SaveConfigurations(_configurations);

            txtBatchConfigName.EditValue = string.Empty;
            LoadBatchConfigurations();
            SetStatusMessage(string.Format(CultureInfo.CurrentCulture, PlantToolsResources.PB_StatusConfigurationDeleted, selectedName));
        }

        /// <summary>
        /// Opens the configuration editor for the shown name. The list is reloaded however the
        /// editor closes. The box then shows the editor's current name on OK, since it may have
        /// been renamed there, and the original name otherwise.
        /// </summary>
        private void OnEditButtonClick(object sender, EventArgs e)
        {
            var selectedName = txtBatchConfigName.Text;
            if (string.IsNullOrWhiteSpace(selectedName))
            {
                return;
            }

            using var dialog = new BatchConfigurationForm(selectedName);
            var result = dialog.ShowDialog(this);
            LoadBatchConfigurations();
            txtBatchConfigName.EditValue = result == DialogResult.OK ? dialog.CurrentConfigurationName : selectedName;
        }

        private void OnCopyButtonClick(object sender, EventArgs e) => TryBeginBatchConfigurationEditMode(BatchConfigurationEditMode.Copy);

        private void OnRenameButtonClick(object sender, EventArgs e) => TryBeginBatchConfigurationEditMode(BatchConfigurationEditMode.Rename);

        /// <summary>
        /// Starts an inline copy or rename only when no edit is in progress and the shown name
        /// matches an existing configuration; otherwise returns false. The box becomes a standard
        /// text editor with its text selected. Focus and selection are repeated through BeginInvoke
        /// so they take effect after the messages still pending from the button click.
        /// </summary>
        private bool TryBeginBatchConfigurationEditMode(BatchConfigurationEditMode mode)
        {
            if (_batchConfigurationEditMode != BatchConfigurationEditMode.None)
            {
                return false;
            }

            var selectedName = txtBatchConfigName.Text;
            if (string.IsNullOrWhiteSpace(selectedName))
            {
                return false;
            }

            if (_configurations.FirstOrDefault(c => string.Equals(c.Name, selectedName, StringComparison.OrdinalIgnoreCase)) == null)
            {
                return false;
            }

            _batchConfigurationSourceName = selectedName;
            _batchConfigurationEditMode = mode;
            BuildEditModeButtons();
            // Right after entering edit mode, the text still equals the source name, which matches
            // an existing configuration. The box therefore turns red and confirm stays disabled
            // until a name no configuration uses is typed.
            UpdateBatchNameValidationState();
            txtBatchConfigName.Properties.TextEditStyle = TextEditStyles.Standard;
            txtBatchConfigName.Properties.ShowDropDown = ShowDropDown.Never;
            txtBatchConfigName.SelectAll();

            // Ensure the visible edit box has focus and selection for inline editing
            BeginInvoke(new Action(() =>
            {
                txtBatchConfigName.Focus();
                txtBatchConfigName.SelectAll();
            }));
            return true;
        }

        /// <summary>
        /// Applies the inline edit. If the source is missing, the name is empty or the name equals
        /// the source, edit mode simply ends. A name already used by another configuration shows a
        /// conflict message and stays in edit mode. Copy appends a new configuration made from each
        /// step's Clone() and the same RemoveBatchFile flag; rename changes the name in place. Both
        /// save the whole list and leave edit mode with the new name selected.
        /// </summary>
        private void OnConfirmEditButtonClick()
        {
            if (_batchConfigurationEditMode == BatchConfigurationEditMode.None || string.IsNullOrWhiteSpace(_batchConfigurationSourceName))
            {
                return;
            }

            // The source is looked up in memory. If it is gone, the edit ends and the old name is
            // restored.
            var editedConfiguration = _configurations.FirstOrDefault(c =>
                string.Equals(c.Name, _batchConfigurationSourceName, StringComparison.OrdinalIgnoreCase));
            if (editedConfiguration == null)
            {
                ExitEditMode(_batchConfigurationSourceName);
                return;
            }

            var newName = (txtBatchConfigName.Text ?? string.Empty).Trim();
            // A name that differs from the source only in letter case counts as unchanged, so edit
            // mode ends without saving.
            if (string.IsNullOrWhiteSpace(newName) || string.Equals(newName, _batchConfigurationSourceName, StringComparison.OrdinalIgnoreCase))
            {
                ExitEditMode(_batchConfigurationSourceName);
                return;
            }

            // The source itself is left out of this check, so only other configurations can cause
            // a conflict.
            if (_configurations.Any(c => !string.Equals(c.Name, _batchConfigurationSourceName, StringComparison.OrdinalIgnoreCase) &&
                                         string.Equals(c.Name, newName, StringComparison.OrdinalIgnoreCase)))
            {
                AppDialogs.ShowBatchNameConflictInfo();
                txtBatchConfigName.SelectAll();
                txtBatchConfigName.Focus();
                return;
            }

            if (_batchConfigurationEditMode == BatchConfigurationEditMode.Copy)
            {
                var copiedConfiguration = new BatchConfiguration
                {
                    Name = newName,
                    RemoveBatchFile = editedConfiguration.RemoveBatchFile,
                    Steps = editedConfiguration.Steps.Select(step => step.Clone()).ToList(),
                };

                _configurations.Add(copiedConfiguration);
                BatchConfigurationStorage.SaveConfigurations(_configurations);
                SetStatusMessage(string.Format(CultureInfo.CurrentCulture, PlantToolsResources.PB_StatusConfigurationCopied,
                    _batchConfigurationSourceName, newName));

                ExitEditMode(newName, true);
            }
            else if (_batchConfigurationEditMode == BatchConfigurationEditMode.Rename)
            {
                editedConfiguration.Name = newName;
                BatchConfigurationStorage.SaveConfigurations(_configurations);
                SetStatusMessage(string.Format(CultureInfo.CurrentCulture, PlantToolsResources.PB_StatusConfigurationRenamed,
                    _batchConfigurationSourceName, newName));
                ExitEditMode(newName, true);
            }
        }

        private void OnCancelEditButtonClick() => ExitEditMode(_batchConfigurationSourceName);

        /// <summary>
        /// BuildDefaultBatchNameButtons resets the mode and source name. The combo items are then
        /// optionally refreshed from _configurations, the given name is restored if there is one,
        /// and the background colour is reset before the button states are updated.
        /// </summary>
        private void ExitEditMode(string nameToRestore, bool refreshConfigurations = false)
        {
            var restoredName = nameToRestore;
            BuildDefaultBatchNameButtons();
            if (refreshConfigurations)
            {
                PopulateBatchConfigurations();
            }

            if (!string.IsNullOrWhiteSpace(restoredName))
            {
                txtBatchConfigName.EditValue = restoredName;
            }

            txtBatchConfigName.BackColor = _defaultBatchNameBackColor;
            UpdateBatchNameButtons();
            UpdateExecuteButtonState();
        }

        private void OnDropDownButtonClick(object sender, EventArgs e) => TryShowBatchConfigurationPopup();

        /// <summary>
        /// Opens the editor for a new configuration. The list is reloaded afterwards; on OK the new
        /// name is selected, otherwise the name shown before is restored.
        /// </summary>
        private void OnAddButtonClick(object sender, EventArgs e)
        {
            var previousName = txtBatchConfigName.Text;

            using var dialog = new BatchConfigurationForm();
            var result = dialog.ShowDialog(this);
            LoadBatchConfigurations();

            if (result == DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.CurrentConfigurationName))
            {
                txtBatchConfigName.EditValue = dialog.CurrentConfigurationName;
            }
            else if (!string.IsNullOrWhiteSpace(previousName))
            {
                txtBatchConfigName.EditValue = previousName;
            }
        }

        /// <summary>
        /// Refills the items and opens the popup only when at least one configuration exists. The
        /// permit flag set here lets OnBatchNameQueryPopUp allow exactly this one opening. Returns
        /// whether the popup was opened.
        /// </summary>
        private bool TryShowBatchConfigurationPopup()
        {
            PopulateBatchConfigurations();
            if (!_configurations.Any())
            {
                return false;
            }

            _allowBatchDropdown = true;
            txtBatchConfigName.ShowPopup();
            return true;
        }

        /// <summary>
        /// Every popup request that was not preceded by the permit is cancelled, so the control's
        /// own gestures cannot open the list.
        /// </summary>
        private void OnBatchNameQueryPopUp(object sender, CancelEventArgs e)
        {
            if (_allowBatchDropdown)
            {
                _allowBatchDropdown = false;
                return;
            }

            e.Cancel = true;
        }

        private void OnCloseButtonClick(object sender, EventArgs e) => Close();

        /// <summary>
        /// Execute runs the configuration whose name is shown in the box.
        /// </summary>
        private async void OnExecuteButtonClick(object sender, EventArgs e) => await RunSelectedConfigurationAsync();

        /// <summary>
        /// Does nothing when no configuration matches. The window is disabled through Win32 while
        /// the batch is awaited, because awaiting keeps the form able to take input, and finally
        /// re-enables it whatever the outcome.
        /// </summary>
        private async Task RunSelectedConfigurationAsync()
        {
            var configuration = GetSelectedConfiguration();
            if (configuration == null)
            {
                return;
            }

            EnableWindow(Handle, false);
            try
            {
                await ExecuteBatchAsync(configuration);
            }
            finally
            {
                EnableWindow(Handle, true);
            }
        }

        /// <summary>
        /// A run goes in this order: check the drawings and executables, download and check out
        /// drawings when a cloud session is ready, start progress tracking for AutoCAD steps, and
        /// run the batch. The inner finally then undoes this run's checkouts, reports the outcome
        /// and stops tracking. The outer finally clears the status text even when a return or
        /// exception leaves the inner block.
        /// </summary>
        private async Task ExecuteBatchAsync(BatchConfiguration configuration)
        {
            Log.Info("Starting batch execution for configuration '" + configuration.Name + "'.");

            // Secondary check for command-line path
            if (_variableResolver.ConfigurationUsesDrawingPaths(configuration) && !GetSelectedDrawingPaths().Any())
            {
                AppDialogs.ShowNoDrawingSelectedWarning();
                return;
            }

            // Collects steps whose executable path does not exist and reports them by file name
            // without repeats. For example, two steps using C:\a\tool.exe and C:\b\TOOL.EXE, both
            // missing, are reported once as tool.exe.
            var missingExecutables = configuration.Steps
                .Where(step => !string.IsNullOrWhiteSpace(step.Executable))
                .Select(step => step.Executable)
                .Where(exe => !File.Exists(exe))
                .Select(Path.GetFileName)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            if (missingExecutables.Count > 0)
            {
                AppDialogs.ShowExecutableNotAvailableWarning(missingExecutables);
                return;
            }

            var projectPath = _currentProject?.Path;
            var selectedDrawings = GetSelectedDrawingPaths();
            var drawingsToCheckIn = new List<string>();
            var batchStartTime = DateTime.Now;
            // A Progress<T> created on the UI thread posts its reports back to that thread, so the
            // session can update the status bar from any thread.
            IProgress<string> statusProgress = new Progress<string>(SetStatusMessage);

            try
            {
                // Single session covers Download + CheckOut
                await using (var session = await _cloudDrawingService.BeginSessionAsync(projectPath, this))
                {
                    // A null or unready session skips download and checkout, which leaves the
                    // selection unchanged and nothing to check in.
                    if (session != null && session.IsReady)
                    {
                        await session.DownloadAsync(selectedDrawings);
                        var result = await session.CheckOutAsync(selectedDrawings, statusProgress);
                        // Only drawings that this run checked out are kept for the undo. The icons
                        // in both trees are updated to show which drawings are blocked.
                        drawingsToCheckIn = result.CheckedOutByPB;
                        RefreshBlockedDrawingIcons(result.Blocked);

                        // If every drawing is blocked, the run ends here. If only some are, their
                        // paths are written to a log file, the user is told, and the run continues
                        // with the usable drawings.
                        if (result.Blocked.Count > 0)
                        {
                            if (result.Usable.Count == 0)
                            {
                                AppDialogs.ShowNoDrawingsCanBeCheckedOutInfo(this);
                                CloseIfRequested();
                                return;
                            }

                            var logFile = WriteFailedCheckoutListFile(result.Blocked, projectPath);
                            AppDialogs.ShowSomeDrawingsCannotBeCheckedOutInfo(this, logFile);
                            selectedDrawings = result.Usable;
                        }
                    }
                }

                // Live progress is read only for configurations that have an acad.exe step.
                if (ConfigurationUsesAcad(configuration))
                {
                    StartBatchProgressTracking(projectPath, selectedDrawings.Count);
                }

                var outcome = BatchOutcome.NotStarted;
                Exception outcomeError = null;
                string outcomeBatchFile = null;

                try
                {
                    (outcome, outcomeError, outcomeBatchFile) = await RunBatchExecutionAsync(configuration, projectPath, selectedDrawings);
                }
                finally
                {
                    // Before undoing checkouts, waits up to five minutes for AutoCAD helper
                    // processes started by this run to exit. A second session then performs the
                    // undo.
                    if (drawingsToCheckIn.Count > 0)
                    {
                        WaitFormHelper.ShowWaitForm(this, "Waiting for AutoCAD to finish...");
                        try
                        {
                            await WaitForAcadHelpersToExitAsync(batchStartTime);
                        }
                        finally
                        {
                            WaitFormHelper.CloseWaitForm();
                            // The main window is disabled again after the wait form closes, so
                            // input stays blocked during the undo. RunSelectedConfigurationAsync
                            // enables it at the very end.
                            EnableWindow(Handle, false);
                        }

                        await using (var session = await _cloudDrawingService.BeginSessionAsync(projectPath, this))
                        {
                            if (session != null && session.IsReady)
                            {
                                await session.UndoCheckOutAsync(drawingsToCheckIn, statusProgress);
                            }
                        }
                    }

                    // Result dialogs are skipped when messages are suppressed. Cancelled and
                    // NotStarted outcomes never show one.
                    if (!_suppressMessages)
                    {
                        switch  (outcome)
                        {
                            case BatchOutcome.Completed:
                                if (!BatchConfigurationStorage.NoCompletionDialog) AppDialogs.ShowBatchProcessingCompletedInfo();
                                break;
                            case BatchOutcome.ExecutionFailed:
                                if (outcomeError != null) AppDialogs.ShowBatchExecutionFailedInfo(outcomeError, outcomeBatchFile);
                                break;
                            case BatchOutcome.CreationFailed:
                                if (outcomeError != null) AppDialogs.ShowBatchCreationFailedInfo(outcomeError);
                                break;
                        }
                    }

                    StopBatchProgressTracking();
                    CloseIfRequested();
                }
            }
            finally
            {
                SetStatusMessage(null);
            }
        }

        /// <summary>
        /// Separates two failure stages. If PrepareBatchFile throws the result is CreationFailed,
        /// and if RunBatchFile throws it is ExecutionFailed; either way the exception is returned,
        /// not rethrown. The optional preview question can cancel before the run. The finally
        /// deletes the batch file on every outcome, cancellation included, when the configuration
        /// asks for it and a file name was produced.
        /// </summary>
        private async Task<(BatchOutcome Outcome, Exception Error, string BatchFileName)> RunBatchExecutionAsync(
            BatchConfiguration configuration, string projectPath, List<string> selectedDrawings)
        {
            string batchFileName = null;

            try
            {
                batchFileName = _batchExecutionService.PrepareBatchFile(configuration, projectPath, selectedDrawings, out var batchText);

                if (!_suppressMessages && configuration.ShowDialogBeforeExecutingScript && !string.IsNullOrWhiteSpace(batchText)
                                        && AppDialogs.ShowPreBatchExecutionQuestion(batchText) != DialogResult.Yes)
                {
                    Log.Info("Batch execution cancelled by user before start: '" + configuration.Name + "'.");
                    return (BatchOutcome.Cancelled, null, batchFileName);
                }

                try
                {
                    // RunBatchFile runs on the thread pool so the UI stays responsive. The file
                    // name is copied to a local variable for the lambda.
                    var capturedBatchFileName = batchFileName;
                    await Task.Run(() => _batchExecutionService.RunBatchFile(capturedBatchFileName, configuration, projectPath));
                    Log.Info("Batch processing completed for configuration '" + configuration.Name + "'.");
                    return (BatchOutcome.Completed, null, batchFileName);
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message, ex);
                    return (BatchOutcome.ExecutionFailed, ex, batchFileName);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                return (BatchOutcome.CreationFailed, ex, batchFileName);
            }
            finally
            {
                if (configuration.RemoveBatchFile && !string.IsNullOrWhiteSpace(batchFileName))
                {
                    TryDeleteBatchFile(batchFileName);
                }
            }
        }

        /// <summary>
        /// Close is posted with BeginInvoke so it runs after the current handler has unwound, not
        /// in the middle of an await. It is skipped if the form is already disposed.
        /// </summary>
        private void CloseIfRequested()
        {
            if (_closeAfterExecution && !IsDisposed)
            {
                BeginInvoke(new Action(Close));
            }
        }

        /// <summary>
        /// Sets every drawing node's icon from the blocked set, so drawings blocked in an earlier
        /// run go back to the normal icon. Full paths are resolved against the project folder and
        /// compared ignoring case.
        /// </summary>
        private void RefreshBlockedDrawingIcons(IEnumerable<string> blockedPaths)
        {
            var blocked = new HashSet<string>(blockedPaths ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            var projectDirectory = _currentProject?.Path is { } proj ? Path.GetDirectoryName(proj) : null;

            foreach (var treeList in new[] { treeProjects, treeDrawings })
            {
                if (treeList == null) continue;
                treeList.BeginUpdate();
                try
                {
                    ApplyBlockedIconsRecursive(treeList.Nodes, blocked, projectDirectory);
                }
                finally
                {
                    treeList.EndUpdate();
                }
            }
        }

        private void ApplyBlockedIconsRecursive(TreeListNodes nodes, HashSet<string> blocked, string projectDirectory)
        {
            foreach (TreeListNode node in nodes)
            {
                if (node.Tag is DrawingRecord record && record.Type == DrawingType.Drawing)
                {
                    var fullPath = _drawingProvider.GetDrawingFullPath(record, projectDirectory);
                    // 8 is the blocked-drawing icon and 1 the normal drawing icon, matching the
                    // TreeIcon constants.
                    var icon = !string.IsNullOrWhiteSpace(fullPath) && blocked.Contains(fullPath) ? 8 : 1;
                    node.ImageIndex = icon;
                    node.SelectImageIndex = icon;
                }

                if (node.HasChildren)
                {
                    ApplyBlockedIconsRecursive(node.Nodes, blocked, projectDirectory);
                }
            }
        }

        /// <summary>
        /// Writes one blocked path per line to a file whose name carries a stamp in the pattern
        /// yyyy-MM-dd_HH-mm-ss. The file goes in the project's folder, or in the temp folder when
        /// there is no project path. Returns null when there are no entries or writing fails, and
        /// the caller's dialog then gets no file.
        /// </summary>
        private string WriteFailedCheckoutListFile(List<string> blockedDrawings, string projectPath)
        {
            if (blockedDrawings == null || blockedDrawings.Count == 0)
            {
                return null;
            }

            try
            {
                var folder = !string.IsNullOrWhiteSpace(projectPath)
                    ? Path.GetDirectoryName(projectPath) ?? Path.GetTempPath()
                    : Path.GetTempPath();
                var stamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
                var filePath = Path.Combine(folder, $"PlantBatch failed to checkout - {stamp}.log");
                File.WriteAllLines(filePath, blockedDrawings);
                Log.Info("Wrote failed-checkout list to: " + filePath);
                return filePath;
            }
            catch (Exception ex)
            {
                Log.Warn("Could not write failed-checkout list file: " + ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// Polls every 500 ms until no helper-named process started at or after batchStartTime is
        /// still running. With the default 300 seconds that is at most about 600 polls; after that
        /// a warning is logged and the caller continues. Every Process object is disposed after
        /// each check.
        /// </summary>
        private static async Task WaitForAcadHelpersToExitAsync(DateTime batchStartTime, int timeoutSeconds = 300)
        {
            var deadline = DateTime.Now.AddSeconds(timeoutSeconds);

            while (DateTime.Now < deadline)
            {
                var hasRelevantHelper = false;
                foreach (var name in _acadHelperProcessNames)
                {
                    var processes = Process.GetProcessesByName(name);

                    try
                    {
                        foreach (var process in processes)
                        {
                            try
                            {
                                // Reading StartTime can throw for a process that has exited or
                                // cannot be accessed. Such a process is skipped.
                                if (!process.HasExited && process.StartTime >= batchStartTime)
                                {
                                    hasRelevantHelper = true;
                                    break; // no need to check remaining processes — one hit is enough
                                }
                            }
#pragma warning disable CA1031
                            catch { /* process may have exited between enumeration steps */ }
#pragma warning restore CA1031
                        }
                    }
                    finally
                    {
                        foreach (var p in processes) p.Dispose();
                    }

                    if (hasRelevantHelper) break; // stop checking other helper names too
                }

                if (!hasRelevantHelper)
                {
                    return;
                }

                await Task.Delay(500);
            }

            Log.Warn($"Timed out after {timeoutSeconds}s waiting for acad helper processes to exit. Continuing anyway.");
        }

        /// <summary>
        /// A failed deletion is logged and shown as a warning but does not change the batch
        /// outcome.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types")]
        private void TryDeleteBatchFile(string batchFileName)
        {
            try
            {
                _batchExecutionService.DeleteBatchFile(batchFileName);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                AppDialogs.ShowBatchFileDeleteFailedWarning(ex);
            }
        }

        /// <summary>
        /// Reloads from storage, then refreshes the combo items, the buttons and Execute. Callers
        /// rely on all of these after any dialog that may have changed the stored list.
        /// </summary>
        private void LoadBatchConfigurations()
        {
            _configurations = BatchConfigurationStorage.LoadConfigurations();
            PopulateBatchConfigurations();
            UpdateBatchNameButtons();
            UpdateExecuteButtonState();
        }

        /// <summary>
        /// The conflict colour and the confirm state apply only in edit mode with the text editor
        /// shown. A conflict means the trimmed text matches any configuration name ignoring case.
        /// Confirm is enabled only for a non-empty name with no match.
        /// </summary>
        private void UpdateBatchNameValidationState()
        {
            var currentName = (txtBatchConfigName.Text ?? string.Empty).Trim();
            var isEditingWithOwnStyle = _batchConfigurationEditMode != BatchConfigurationEditMode.None &&
                                        txtBatchConfigName.Properties.TextEditStyle == TextEditStyles.Standard;
            var hasNonEmptyName = !string.IsNullOrEmpty(currentName);
            var hasConflictingName = hasNonEmptyName &&
                _configurations.Any(c => string.Equals(c.Name, currentName, StringComparison.OrdinalIgnoreCase));
            var nameState = isEditingWithOwnStyle &&
                (hasConflictingName);
            txtBatchConfigName.BackColor = nameState ? Color.Red : _defaultBatchNameBackColor;

            if (_confirmEditButton != null)
            {
                _confirmEditButton.Enabled = isEditingWithOwnStyle && hasNonEmptyName && !hasConflictingName;
            }
        }

        /// <summary>
        /// The combo items are the configuration names, sorted case-insensitively under the current
        /// culture.
        /// </summary>
        private void PopulateBatchConfigurations()
        {
            var items = txtBatchConfigName.Properties.Items;
            items.BeginUpdate();
            try
            {
                items.Clear();
                foreach (var configuration in _configurations.OrderBy(c => c.Name, StringComparer.CurrentCultureIgnoreCase))
                {
                    items.Add(configuration.Name);
                }
            }
            finally
            {
                items.EndUpdate();
            }
        }

        /// <summary>
        /// Selects a configuration by name. The edit-value handler then updates the buttons and
        /// Execute.
        /// </summary>
        internal void SetBatchConfigurationName(string name)
        {
            txtBatchConfigName.EditValue = name;
        }

        /// <summary>
        /// Does nothing in edit mode, where other buttons are shown. Otherwise the
        /// per-configuration buttons follow whether a name is shown, and the drop-down follows
        /// whether any configuration exists.
        /// </summary>
        private void UpdateBatchNameButtons()
        {
            if (_batchConfigurationEditMode != BatchConfigurationEditMode.None)
            {
                return;
            }

            var hasName = !string.IsNullOrWhiteSpace(txtBatchConfigName.Text);
            if (_deleteButton != null)
            {
                _deleteButton.Enabled = hasName;
            }
            if (_editButton != null)
            {
                _editButton.Enabled = hasName;
            }

            if (_copyButton != null)
            {
                _copyButton.Enabled = hasName;
            }

            if (_renameButton != null)
            {
                _renameButton.Enabled = hasName;
            }

            if (_dropDownButton != null)
            {
                _dropDownButton.Enabled = _configurations.Any();
            }
        }

        /// <summary>
        /// Keeps the popup as wide as the box.
        /// </summary>
        private void UpdateBatchNamePopupSize()
        {
            txtBatchConfigName.Properties.PopupFormWidth = txtBatchConfigName.Width;
        }

        /// <summary>
        /// Example: a configuration that uses drawings is shown and a project is selected, but no
        /// drawing is ticked, so Execute is disabled. Ticking one drawing enables it if the
        /// configuration needs no category or one category is checked. A name that matches no
        /// configuration adds neither requirement.
        /// </summary>
        private void UpdateExecuteButtonState()
        {
            var hasNonEmptyBatch = !string.IsNullOrWhiteSpace(txtBatchConfigName.Text);

            var pluginCategoryChecked = _drawingCategories.Any(c => c.CheckBox.Enabled && c.CheckBox.Checked);
            var isProjectSelected = _currentProject != null;
            var isDrawingSelected = treeDrawings.GetAllCheckedNodes().Count > 0;

            var config = GetSelectedConfiguration();
            var configUsesDrawings = config != null && _variableResolver.ConfigurationUsesDrawingPaths(config);
            var configRequiresCategories = config != null && _variableResolver.ConfigurationRequiresCategories(config);

            // If the batch name itself contains a drawing variable, disable Execute
            var nameUsesDrawingVariables = _variableResolver.BatchNameUsesDrawingVariables(txtBatchConfigName.Text);

            // The execute button needs a checked category when the configuration requires one,
            // a loaded project or selected drawings,
            // and at least one selected drawing when the configuration uses drawings.
            btnExecute.Enabled = hasNonEmptyBatch
                                 && (pluginCategoryChecked || !configRequiresCategories)
                                 && (isProjectSelected || isDrawingSelected) && (!configUsesDrawings || isDrawingSelected)
                                 && !nameUsesDrawingVariables;
        }

        /// <summary>
        /// Shows the module version status when version info exists and resubscribes to its change
        /// events. Each handler is removed before it is added because this method runs again from
        /// those same events. Without version info, the assembly version is shown through the
        /// resource format.
        /// </summary>
        private void UpdateStatusBar()
        {
            var moduleVersionInfo = ModuleVersion.GetModuleVersionInfo("PB");
            if (moduleVersionInfo != null)
            {
                ModuleVersion.ModuleVersionInfoDictChanged -= OnModuleVersionInfo_StatusChanged;
                ModuleVersion.ModuleVersionInfoDictChanged += OnModuleVersionInfo_StatusChanged;
                statusVersionLabel.Caption = moduleVersionInfo.StatusInfo;
                moduleVersionInfo.StatusChanged -= OnModuleVersionInfo_StatusChanged;
                moduleVersionInfo.StatusChanged += OnModuleVersionInfo_StatusChanged;
            }
            else
            {
                statusVersionLabel.Caption = string.Format(PlantToolsResources.ModuleVersion_Status_ActualUsed, Assembly.GetExecutingAssembly().GetName().Version);
            }
        }

        private void OnModuleVersionInfo_StatusChanged(object sender, EventArgs e) => UpdateStatusBar();

        /// <summary>
        /// Empty or whitespace messages clear the label. Progress reports and the file watcher both
        /// call this on the UI thread.
        /// </summary>
        private void SetStatusMessage(string message)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                statusMessageLabel.Caption = string.Empty;
                return;
            }

            statusMessageLabel.Caption = message;
        }

        /// <summary>
        /// True when any step's executable file name is acad.exe, ignoring case and folder.
        /// </summary>
        private static bool ConfigurationUsesAcad(BatchConfiguration configuration)
        {
            return configuration.Steps.Any(s =>
                !string.IsNullOrWhiteSpace(s.Executable) &&
                string.Equals(Path.GetFileName(s.Executable), "acad.exe", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Clears any earlier watcher, then shows the fallback text with the drawing count until
        /// the status file gives live progress. Through SynchronizingObject the watcher raises its
        /// events on the UI thread, and it reacts to creation, size and write changes of that one
        /// file. If the path has no folder, only the fallback text is shown. A failure to start the
        /// watcher is logged, not raised.
        /// </summary>
        private void StartBatchProgressTracking(string projectPath, int drawingCount)
        {
            StopBatchProgressTracking();

            _batchStatusFilePath = BatchExecutionService.ResolveStatusFilePath(projectPath);
            _batchStatusFallbackMessage = string.Format(CultureInfo.CurrentCulture, PlantToolsResources.PB_BatchProgress_Fallback, drawingCount);

            // Remove any stale file from a previous run so the watcher doesn't
            // immediately fire for content left over from the last execution.
            try
            {
                if (File.Exists(_batchStatusFilePath))
                {
                    File.Delete(_batchStatusFilePath);
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Could not delete stale batch status file '" + _batchStatusFilePath + "': " + ex.Message, ex);
            }

            SetStatusMessage(_batchStatusFallbackMessage);

            var directory = Path.GetDirectoryName(_batchStatusFilePath);
            var fileName = Path.GetFileName(_batchStatusFilePath);
            if (string.IsNullOrEmpty(directory))
            {
                return;
            }

            try
            {
                Directory.CreateDirectory(directory);
                var watcher = new FileSystemWatcher(directory, fileName)
                {
                    NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite,
                    SynchronizingObject = this,
                    EnableRaisingEvents = true
                };
                watcher.Changed += OnBatchStatusFileChanged;
                watcher.Created += OnBatchStatusFileChanged;
                _batchStatusWatcher = watcher;
            }
            catch (Exception ex)
            {
                Log.Warn("Could not start batch progress watcher for '" + _batchStatusFilePath + "': " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Can be called repeatedly. It detaches and disposes the watcher if there is one, then
        /// clears the path, the fallback text and the status label.
        /// </summary>
        private void StopBatchProgressTracking()
        {
            var watcher = _batchStatusWatcher;
            _batchStatusWatcher = null;
            if (watcher != null)
            {
                try
                {
                    watcher.EnableRaisingEvents = false;
                    watcher.Changed -= OnBatchStatusFileChanged;
                    watcher.Created -= OnBatchStatusFileChanged;
                    watcher.Dispose();
                }
                catch
                {
                    // Swallow: best-effort cleanup of a status watcher that may already be disposed.
                }
            }

            _batchStatusFilePath = null;
            _batchStatusFallbackMessage = null;
            SetStatusMessage(null);
        }

        /// <summary>
        /// Turns the status file into a live message. Unreadable, empty or malformed content is
        /// ignored and the previous text stays. Example: 3|10|C:\P\Pump.dwg shows current 3, total
        /// 10 and Pump.dwg. Parts beyond the third are ignored.
        /// </summary>
        private void OnBatchStatusFileChanged(object sender, FileSystemEventArgs e)
        {
            // Read with a shared access path that tolerates the sibling LSP writing the file.
            var content = TryReadBatchStatusFile(e.FullPath);
            if (string.IsNullOrWhiteSpace(content))
            {
                return;
            }

            // Expected content: "<current>|<total>|<full path of drawing batch process started>".
            var parts = content.Split('|');
            if (parts.Length < 3
                || !int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var current)
                || !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var total))
            {
                return;
            }

            var drawing = Path.GetFileName(parts[2]);
            SetStatusMessage(string.Format(CultureInfo.CurrentCulture, PlantToolsResources.PB_BatchProgress_Live, current, total, drawing));
        }

        /// <summary>
        /// Makes up to three attempts. An IOException before the last attempt sleeps 10 ms, so at
        /// most 20 ms are spent waiting, on the UI thread. Any other exception returns null at
        /// once. The share flags let the writer keep the file open, or delete it, while it is read.
        /// </summary>
        private static string TryReadBatchStatusFile(string path)
        {
            // Retry briefly in case we open the file in the middle of an LSP write cycle.
            for (int attempt = 0; attempt < 3; attempt++)
            {
                try
                {
                    using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                    using var reader = new StreamReader(stream);
                    return reader.ReadToEnd().Trim();
                }
                catch (IOException)
                {
                    if (attempt < 2)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                }
                catch
                {
                    return null; // don't add any fallback status if not running as expected
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the configuration whose name matches the box text, ignoring case. Returns null
        /// when the text is empty or nothing matches.
        /// </summary>
        private BatchConfiguration GetSelectedConfiguration()
        {
            var configurationName = txtBatchConfigName.Text;

            if (string.IsNullOrWhiteSpace(configurationName))
            {
                return null;
            }

            return _configurations.FirstOrDefault(c => string.Equals(c.Name, configurationName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Rebuilds both trees from the categories that are both enabled and checked. The find text
        /// is cleared first and applied again afterwards, so the filter runs on the new nodes.
        /// FindFilterText is preferred as the saved text, with SearchText as the fallback.
        /// </summary>
        private void BuildDrawingTrees()
        {
            var enabledCategories = _drawingCategories.Where(c => c.CheckBox.Enabled && c.CheckBox.Checked).ToList();
            var savedSearchText = treeDrawings.FindFilterText;
            if (string.IsNullOrWhiteSpace(savedSearchText))
            {
                savedSearchText = treeDrawings.SearchText;
            }

            // Clear search before rebuilding tree.
            if (!string.IsNullOrWhiteSpace(savedSearchText))
            {
                treeDrawings.FindFilterText = string.Empty;
                treeDrawings.ApplyFindFilter(string.Empty);
                treeDrawings.SearchText = string.Empty;
            }

            BuildTreeList(treeProjects, enabledCategories);
            BuildTreeList(treeDrawings, enabledCategories);

            // Apply search again to the filtered tree.
            if (!string.IsNullOrWhiteSpace(savedSearchText))
            {
                treeDrawings.FindFilterText = savedSearchText;
                treeDrawings.ApplyFindFilter(savedSearchText);
                treeDrawings.SearchText = savedSearchText;
            }

            UpdateExecuteButtonState();
        }

        /// <summary>
        /// Clears the tree, then leaves it empty if there is no project or the project path has no
        /// folder. Otherwise each category adds a root node, and the tree is collapsed so each
        /// category root shows only its direct children.
        /// </summary>
        [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity")]
        private void BuildTreeList(TreeList treeList, List<DrawingCategory> categories)
        {
            treeList.BeginUpdate();
            try
            {
                treeList.Nodes.Clear();

                if (_currentProject == null)
                {
                    return;
                }

                var projectDirectory = Path.GetDirectoryName(_currentProject.Path);
                if (string.IsNullOrWhiteSpace(projectDirectory))
                {
                    return;
                }

                foreach (var category in categories)
                {
                    BuildCategoryTree(treeList, category, projectDirectory);
                }

                CollapseToRoot(treeList);
            }
            finally
            {
                treeList.EndUpdate();
            }
        }

        /// <summary>
        /// A category root is added even when its .dcf file is missing or cannot be read, and it
        /// then stays empty; a read failure is also logged and shown. The Iso database is grouped
        /// differently. Other categories first rebuild the folder hierarchy from folder records
        /// keyed by DrawingGuid, then attach drawings under their parent folders in SortKey order.
        /// Only drawing nodes get a Tag, which is how later code tells drawings from folders.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types")]
        private void BuildCategoryTree(TreeList treeList, DrawingCategory category, string projectDirectory)
        {
            var categoryNode = treeList.AppendNode(new object[] { category.Title }, null);
            ApplyCategoryIcon(categoryNode, category);

            var databasePath = Path.Combine(projectDirectory, category.DatabaseFileName);
            if (!File.Exists(databasePath))
            {
                return;
            }

            List<DrawingRecord> records;
            try
            {
                records = _drawingProvider.LoadDrawingRecords(databasePath);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                AppDialogs.ShowDrawingLoadFailedWarning(category.Title, ex);
                return;
            }

            if (string.Equals(category.DatabaseFileName, "Iso.dcf", StringComparison.OrdinalIgnoreCase))
            {
                BuildIsoCategoryTree(treeList, categoryNode, records, databasePath);
                return;
            }

            var folderRecords = records
                .Where(r => r.Type == DrawingType.Folder && !string.IsNullOrWhiteSpace(r.DrawingGuid))
                .OrderBy(r => r.SortKey, StringComparer.CurrentCultureIgnoreCase)
                .ToList();

            var folderNodes = new Dictionary<string, TreeListNode>(StringComparer.OrdinalIgnoreCase);

            var nodesByGuid = folderRecords.ToDictionary(r => r.DrawingGuid, r => r, StringComparer.OrdinalIgnoreCase);

            // Creates a folder node on first request, after creating its parent chain, so parents
            // always exist before their children. An empty guid stands for the category root. A
            // guid with no folder record becomes a node labelled with the guid, directly under the
            // category. Example: folder B with parent A, requested first, creates A, then B under
            // A, and caches both.
            TreeListNode GetOrCreateFolderNode(string folderGuid)
            {
                if (string.IsNullOrWhiteSpace(folderGuid))
                {
                    return categoryNode;
                }

                if (folderNodes.TryGetValue(folderGuid, out var existingNode))
                {
                    return existingNode;
                }

                var record = nodesByGuid.TryGetValue(folderGuid, out var folderRecord) ? folderRecord : null;
                var parentNode = GetOrCreateFolderNode(record?.ParentGuid);
                var node = treeList.AppendNode(new object[] { record?.DisplayName ?? folderGuid }, parentNode);
                ApplyFolderIcon(node);
                folderNodes[folderGuid] = node;
                return node;
            }

            // Folders are created in SortKey order before any drawing, so sibling folders appear
            // sorted and drawings come after them.
            foreach (var record in folderRecords)
            {
                GetOrCreateFolderNode(record.DrawingGuid);
            }

            foreach (var record in records.Where(r => r.Type == DrawingType.Drawing).OrderBy(r => r.SortKey, StringComparer.CurrentCultureIgnoreCase))
            {
                var parentNode = GetOrCreateFolderNode(record.ParentGuid);
                var node = treeList.AppendNode(new object[] { record.DisplayName }, parentNode);
                ApplyDrawingIcon(node);
                node.Tag = record;
            }
        }

        /// <summary>
        /// Ignores folders and groups drawings by iso type, then by line number, using metadata
        /// looked up by DrawingGuid. Drawings without metadata are grouped under whatever
        /// NormalizeIsoValue returns for null. Sorting by type, line and SortKey means nodes are
        /// appended in display order. Type nodes are found through a dictionary and line nodes by
        /// scanning the type node's children.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types")]
        private void BuildIsoCategoryTree(TreeList treeList, TreeListNode categoryNode, List<DrawingRecord> records, string databasePath)
        {
            var drawingMetadata = _drawingProvider.LoadIsoDrawingMetadata(databasePath);
            var drawingEntries = records
                .Where(record => record.Type == DrawingType.Drawing)
                .Select(record =>
                {
                    var metadata = drawingMetadata.TryGetValue(record.DrawingGuid, out var resolvedMetadata) ? resolvedMetadata : null;
                    return new
                    {
                        Record = record,
                        IsoType = _drawingProvider.NormalizeIsoValue(metadata?.IsoType),
                        LineNumber = _drawingProvider.NormalizeIsoValue(metadata?.LineNumber)
                    };
                })
                .OrderBy(entry => entry.IsoType, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(entry => entry.LineNumber, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(entry => entry.Record.SortKey, StringComparer.CurrentCultureIgnoreCase)
                .ToList();

            var isoTypeNodes = new Dictionary<string, TreeListNode>(StringComparer.OrdinalIgnoreCase);
            foreach (var entry in drawingEntries)
            {
                if (!isoTypeNodes.TryGetValue(entry.IsoType, out var isoTypeNode))
                {
                    isoTypeNode = treeList.AppendNode(new object[] { entry.IsoType }, categoryNode);
                    ApplyIsoTypeIcon(isoTypeNode);
                    isoTypeNodes[entry.IsoType] = isoTypeNode;
                }

                var lineNode = GetOrCreateLineNode(treeList, isoTypeNode, entry.LineNumber);
                var drawingNode = treeList.AppendNode(new object[] { entry.Record.DisplayName }, lineNode);
                ApplyDrawingIcon(drawingNode);
                drawingNode.Tag = entry.Record;
            }
        }

        /// <summary>
        /// Returns the child whose display text equals the line number, ignoring case under the
        /// current culture, or appends a new node with the line icon.
        /// </summary>
        private static TreeListNode GetOrCreateLineNode(TreeList treeList, TreeListNode isoNode, string lineNumber)
        {
            foreach (TreeListNode child in isoNode.Nodes)
            {
                if (string.Equals(child.GetDisplayText(0), lineNumber, StringComparison.CurrentCultureIgnoreCase))
                {
                    return child;
                }
            }

            var lineNode = treeList.AppendNode(new object[] { lineNumber }, isoNode);
            ApplyIsoLineIcon(lineNode);
            return lineNode;
        }

        /// <summary>
        /// Collapses everything, then expands each root one level, so category roots show their
        /// first-level children.
        /// </summary>
        private static void CollapseToRoot(TreeList treeList)
        {
            treeList.CollapseAll();
            foreach (TreeListNode root in treeList.Nodes)
            {
                root.Expand();
            }
        }

        /// <summary>
        /// The icon setters use the TreeIcon positions: 0 folder, 1 drawing, 6 line number and 7
        /// iso type.
        /// </summary>
        private static void ApplyFolderIcon(TreeListNode node)
        {
            node.ImageIndex = 0;
            node.SelectImageIndex = 0;
        }

        private static void ApplyDrawingIcon(TreeListNode node)
        {
            node.ImageIndex = 1;
            node.SelectImageIndex = 1;
        }

        private static void ApplyCategoryIcon(TreeListNode node, DrawingCategory category)
        {
            node.ImageIndex = GetCategoryIconIndex(category);
            node.SelectImageIndex = node.ImageIndex;
        }

        private static void ApplyIsoLineIcon(TreeListNode node)
        {
            node.ImageIndex = 6;
            node.SelectImageIndex = 6;
        }

        private static void ApplyIsoTypeIcon(TreeListNode node)
        {
            node.ImageIndex = 7;
            node.SelectImageIndex = 7;
        }

        /// <summary>
        /// Maps the category's database file name to its category icon, 2 to 5. Unknown names get
        /// the folder icon.
        /// </summary>
        private static int GetCategoryIconIndex(DrawingCategory category)
        {
            if (string.Equals(category.DatabaseFileName, "ProcessPower.dcf", StringComparison.OrdinalIgnoreCase))
            {
                return 2;
            }

            if (string.Equals(category.DatabaseFileName, "Piping.dcf", StringComparison.OrdinalIgnoreCase))
            {
                return 3;
            }

            if (string.Equals(category.DatabaseFileName, "Ortho.dcf", StringComparison.OrdinalIgnoreCase))
            {
                return 4;
            }

            if (string.Equals(category.DatabaseFileName, "Iso.dcf", StringComparison.OrdinalIgnoreCase))
            {
                return 5;
            }

            return 0;
        }

        /// <summary>
        /// Returns full paths for ticked drawing nodes only. Folder, category and grouping nodes
        /// carry no DrawingRecord Tag and drop out. Paths are resolved against the project folder,
        /// empty ones are dropped and duplicates removed ignoring case.
        /// </summary>
        private List<string> GetSelectedDrawingPaths()
        {
            var projectDirectory = _currentProject?.Path is { } ppProjDir ? Path.GetDirectoryName(ppProjDir) : null;
            return treeDrawings.GetAllCheckedNodes()
                .Select(node => node.Tag as DrawingRecord)
                .Where(record => record != null && record.Type == DrawingType.Drawing)
                .Select(record => _drawingProvider.GetDrawingFullPath(record, projectDirectory))
                .Where(path => !string.IsNullOrWhiteSpace(path))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Presets the form from parsed options. The project and configuration are set first, then
        /// the categories, with checkbox-triggered rebuilds suppressed, followed by a single
        /// BuildDrawingTrees. Hidden implies both no messages and closing after execution. Drawings
        /// are ticked here only for the Normal platform; Acc and Vault drawings are ticked after
        /// the download in EnsureCommandLineCloudProjectDownloadedAsync.
        /// </summary>
        internal void ApplyCommandLineOptions(CommandLineOptions options)
        {
            _commandLineOptions = options;
            _applyingCommandLineOptions = true;
            try
            {
                if (!string.IsNullOrWhiteSpace(options.Project))
                {
                    ApplyProjectOption(options);
                }

                if (!string.IsNullOrWhiteSpace(options.Config))
                {
                    txtBatchConfigName.EditValue = options.Config;
                }

                ApplyCategoryOptions(options);
            }
            finally
            {
                _applyingCommandLineOptions = false;
            }

            _suppressMessages = options.NoMessages || options.Hidden;
            _closeAfterExecution = options.CloseAfterExecution || options.Hidden;

            BuildDrawingTrees();

            // ACC and Vault drawings are ticked once the project is downloaded.
            if (options.Dwgs.Any() && options.Platform == PlatformType.Normal)
            {
                // The project folder is used only when the project file exists; otherwise null is
                // passed to path resolution.
                var projectDirectory = _currentProject?.Path is { } projFile && File.Exists(projFile) ? Path.GetDirectoryName(projFile) : null;
                ApplyDrawingSelections(options.Dwgs, projectDirectory, !_suppressMessages);
                if (!options.Hidden) tabMain.SelectedTabPage = tabDrawings;
            }

            // With categories but no drawings on the command line, the Projects tab is shown.
            if (!options.Hidden && options.Categories.Any() && !options.Dwgs.Any())
            {
                tabMain.SelectedTabPage = tabProjects;
            }

            UpdateExecuteButtonState();
        }

        /// <summary>
        /// With categories on the command line, exactly those whose normalized names match are
        /// checked. Without any, every checkbox is enabled, categories whose normalized title is
        /// "PID" or "3D" are unchecked, and the rest keep their state. The designer starts the PID
        /// and 3D boxes checked.
        /// </summary>
        private void ApplyCategoryOptions(CommandLineOptions options)
        {
            var doUseCategories = options.Categories.Any();
            var selectedCategories = doUseCategories
                ? new HashSet<string>(
                    options.Categories.Select(_drawingProvider.NormalizeCategoryName),
                    StringComparer.OrdinalIgnoreCase)
                : new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var category in _drawingCategories)
            {
                var normalized = _drawingProvider.NormalizeCategoryName(category.Title);
                // Always enabled so users can pick categories via checkboxes when none are
                // specified on the command line. If the command line specifies categories,
                // only those are checked.
                category.CheckBox.Enabled = true;
                if (doUseCategories)
                {
                    category.CheckBox.Checked = selectedCategories.Contains(normalized);
                }
                else if (normalized is "PID" or "3D")
                {
                    category.CheckBox.Checked = false;
                }
            }
        }

        /// <summary>
        /// Marks one automatic run and queues it now if the window handle exists, otherwise on
        /// Load, because BeginInvoke needs a handle.
        /// </summary>
        internal void ScheduleAutoExecute(bool allowMessages)
        {
            _autoExecuteScheduled = true;
            _allowAutoExecuteMessages = allowMessages;
            if (IsHandleCreated)
            {
                QueueAutoExecute();
            }
            else
            {
                Load += (_, _) => QueueAutoExecute();
            }
        }

        private void QueueAutoExecute()
        {
            BeginInvoke(new Action(TryAutoExecute));
        }

        /// <summary>
        /// Runs once. For Acc or Vault options the project is downloaded first, and a failed
        /// download ends the run here. The batch then runs only if Execute is enabled, just as for
        /// a click; otherwise a skip warning may be shown. Finally the form closes if that was
        /// requested.
        /// </summary>
        private async void TryAutoExecute()
        {
            if (!_autoExecuteScheduled)
            {
                return;
            }

            _autoExecuteScheduled = false;

            if (_commandLineOptions is { } options && !await EnsureCommandLineCloudProjectDownloadedAsync(options))
            {
                CloseIfRequested();
                return;
            }

            if (btnExecute.Enabled)
            {
                await RunSelectedConfigurationAsync();
            }
            else if (_allowAutoExecuteMessages)
            {
                AppDialogs.ShowBatchExecutionSkippedWarning();
            }

            CloseIfRequested();
        }

        /// <summary>
        /// Returns true at once for Normal projects. Otherwise it starts the cloud console if
        /// needed, downloads the project and, depending on the DownloadScope setting, the related
        /// files, and closes the console in finally. A download exception is logged and treated
        /// like a missing file, which gives a warning unless messages are suppressed and returns
        /// false. On success the project becomes current and moves to the top of the recent list,
        /// the trees are rebuilt and the requested drawings are ticked.
        /// </summary>
        private async Task<bool> EnsureCommandLineCloudProjectDownloadedAsync(CommandLineOptions options)
        {
            if (options.Platform != PlatformType.Acc && options.Platform != PlatformType.Vault)
            {
                return true;
            }

            if (!CloudCliConsole.IsCloudSupportingAutoCADInstalled())
            {
                Log.Error("Command-line ACC/Vault run requested, but no cloud-supporting AutoCAD is installed.");
                if (!_suppressMessages)
                {
                    AppDialogs.ShowAutoCADNotInstalledDialog();
                }
                return false;
            }

            var app = Process.GetCurrentProcess();
            string projectFilePath = null;
            if (!_suppressMessages)
            {
                WaitFormHelper.ShowWaitForm(this, PlantToolsResources.PlantCloud_DownloaingPlantProject);
            }
            try
            {
                if (!CloudCliConsole.IsReady(app.Id))
                {
                    await CloudCliConsole.Start(app.Id, PlantBatchSettings.AutoCADVersion);
                }

                projectFilePath = options.Platform == PlatformType.Acc
                    ? await DownloadAccProjectFromCommandLineAsync(app.Id, options)
                    : await DownloadVaultProjectFromCommandLineAsync(app.Id, options);

                var scope = PlantBatchSettings.DownloadScope;
                if (scope != PtDownloadScope.None && !string.IsNullOrWhiteSpace(projectFilePath) && File.Exists(projectFilePath))
                {
                    Log.Info($"Download scope is {scope}; downloading PlantTools files for the project.");
                    await CloudCliConsole.DownloadAllPTFiles(app.Id, projectFilePath, scope);
                }
            }
#pragma warning disable CA1031
            catch (Exception ex)
            {
                Log.Error("Failed to download the ACC/Vault project from the command line.", ex);
            }
#pragma warning restore CA1031
            finally
            {
                if (!_suppressMessages)
                {
                    WaitFormHelper.CloseWaitForm();
                }
                CloudCliConsole.Close(app.Id);
            }

            if (string.IsNullOrWhiteSpace(projectFilePath) || !File.Exists(projectFilePath))
            {
                Log.Error($"Command-line {options.Platform} project '{options.Project}' could not be downloaded / located.");
                if (!_suppressMessages)
                {
                    AppDialogs.ShowCloudProjectDownloadFailedWarning(options.Platform.ToString().ToUpperInvariant(), options.Project ?? string.Empty);
                }
                return false;
            }

            // Make the downloaded cloud project the active project and show it in the project dropdown.
            var projectImageIndex = options.Platform == PlatformType.Acc ? 0 : 1;
            _projectImageIndices[projectFilePath] = projectImageIndex;
            var displayName = PlantBatch.Services.ProjectUtilities.TryReadProjectName(projectFilePath) ?? PlantBatch.Services.ProjectUtilities.GetFallbackProjectName(projectFilePath);
            var selectedItem = new ProjectComboItem(displayName, projectFilePath);
            _currentProject = selectedItem;
            _recentProjects.RemoveAll(p => string.Equals(p.Path, projectFilePath, StringComparison.OrdinalIgnoreCase));
            _recentProjects.Insert(0, selectedItem);
            PopulateProjectComboItems(selectedItem);
            BuildDrawingTrees();
            if (options.Dwgs.Any())
            {
                ApplyDrawingSelections(options.Dwgs, Path.GetDirectoryName(projectFilePath), !_suppressMessages);
                if (!options.Hidden) tabMain.SelectedTabPage = tabDrawings;
            }
            UpdateExecuteButtonState();
            return true;
        }

        /// <summary>
        /// Resolves the hub, the ACC project and the plant project in turn, each by a
        /// case-insensitive match against the list the console returns, so the spelling from that
        /// list is passed to the download. A level with no match logs the available choices and
        /// returns null. A null list is treated as empty.
        /// </summary>
        private async Task<string> DownloadAccProjectFromCommandLineAsync(int appId, CommandLineOptions options)
        {
            var hubs = await CloudCliConsole.GetA360Hubs(appId) ?? Array.Empty<string>();
            var hub = hubs.FirstOrDefault(h => string.Equals(h, options.AccHub, StringComparison.OrdinalIgnoreCase));
            if (hub == null)
            {
                Log.Error($"ACC hub '{options.AccHub}' (/ACCHUB) not found. Available hubs: {string.Join(" | ", hubs)}");
                return null;
            }

            var accProjects = await CloudCliConsole.GetA360Projects(appId, hub) ?? Array.Empty<string>();
            var accProject = accProjects.FirstOrDefault(p => string.Equals(p, options.AccProject, StringComparison.OrdinalIgnoreCase));
            if (accProject == null)
            {
                Log.Error($"ACC project '{options.AccProject}' (/ACCPROJECT) not found in hub '{hub}'. Available projects: {string.Join(" | ", accProjects)}");
                return null;
            }

            var docProjects = await CloudCliConsole.GetDocProjects(appId, hub, accProject) ?? Array.Empty<string>();
            var docProject = docProjects.FirstOrDefault(d => string.Equals(d, options.Project, StringComparison.OrdinalIgnoreCase));
            if (docProject == null)
            {
                Log.Error($"Plant project '{options.Project}' (/PROJECT) not found in ACC project '{accProject}'. Available projects: {string.Join(" | ", docProjects)}");
                return null;
            }

            Log.Info($"Downloading ACC project: hub='{hub}', accProject='{accProject}', plantProject='{docProject}'.");
            return await CloudCliConsole.DownloadProject(appId, hub, accProject, docProject); // plant (.xml) project file
        }

        /// <summary>
        /// Parses the console's Vault listing. Lines starting SERVER||, DATABASE|| or
        /// ENFORCED_WORKING_FOLDER|| set those values, other lines with exactly four ||-separated
        /// fields are projects, and all remaining lines are ignored. Example: Unit1||Main
        /// area||x||$/Projects/Unit1 gives project Unit1 in folder $/Projects/Unit1. Without header
        /// lines the server and database defaults apply. The first project with the requested name
        /// is used, with a warning when there are several.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types")]
        private async Task<string> DownloadVaultProjectFromCommandLineAsync(int appId, CommandLineOptions options)
        {
            var rawProjects = await CloudCliConsole.GetVaultProjects(appId) ?? [];

            // Parse server/db/projects from the CLI output.
            var serverName = "localhost";
            var vaultDatabase = "Vault";
            var enforcedWorkingFolder = string.Empty;
            var projects = new List<VaultProjectItem>();
            foreach (var line in rawProjects)
            {
                if (line.StartsWith("SERVER||", StringComparison.Ordinal))
                {
                    serverName = line.Substring("SERVER||".Length);
                }
                else if (line.StartsWith("DATABASE||", StringComparison.Ordinal))
                {
                    vaultDatabase = line.Substring("DATABASE||".Length);
                }
                else if (line.StartsWith("ENFORCED_WORKING_FOLDER||", StringComparison.Ordinal))
                {
                    enforcedWorkingFolder = line.Substring("ENFORCED_WORKING_FOLDER||".Length);
                }
                else
                {
                    var parts = line.Split(new[] { "||" }, StringSplitOptions.None);
                    if (parts.Length == 4)
                    {
                        projects.Add(new VaultProjectItem
                        {
                            ProjectName = parts[0],
                            ProjectDescription = parts[1],
                            LastModified = parts[2],
                            VaultFolderPath = parts[3]
                        });
                    }
                }
            }

            var candidates = projects.Where(p => string.Equals(p.ProjectName, options.Project, StringComparison.OrdinalIgnoreCase)).ToList();
            if (candidates.Count == 0)
            {
                Log.Error($"Vault project '{options.Project}' not found on {serverName}/{vaultDatabase}.");
                return null;
            }
            if (candidates.Count > 1)
            {
                Log.Warn($"Multiple Vault projects named '{options.Project}' found; using the first ('{candidates[0].VaultFolderPath}').");
            }
            var vaultProject = candidates[0];

            // Derive the local workspace from Vault's LocalWS.xml mapping.
            var localWorkspacePath = ResolveVaultLocalWorkspacePath(vaultProject, serverName, vaultDatabase, enforcedWorkingFolder);
            return await CloudCliConsole.DownloadVaultProject(appId, vaultProject.ProjectName, localWorkspacePath, vaultProject.VaultFolderPath); // plant (.xml) project file
        }

        /// <summary>
        /// Prefers an existing local mapping whose folder exists. Otherwise slashes become
        /// backslashes and the first two characters are dropped, so $/Projects/Unit1 becomes
        /// Projects\Unit1. That path goes under the enforced working folder if one is set, else
        /// under Documents\Vault Projects. A folder path of two characters or fewer uses the
        /// project name instead.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types")]
        private static string ResolveVaultLocalWorkspacePath(VaultProjectItem project, string serverName, string vaultDatabase, string enforcedWorkingFolder)
        {
            var mappedFolder = FindExistingVaultMapping(project.VaultFolderPath, serverName, vaultDatabase);
            if (!string.IsNullOrEmpty(mappedFolder) && Directory.Exists(mappedFolder))
            {
                return mappedFolder;
            }

            var vaultPath = project.VaultFolderPath.Replace("/", "\\");
            var projectRelativePath = vaultPath.Length > 2 ? vaultPath.Substring(2) : project.ProjectName;
            return !string.IsNullOrEmpty(enforcedWorkingFolder)
                ? Path.Combine(enforcedWorkingFolder, projectRelativePath)
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Vault Projects", projectRelativePath);
        }

        /// <summary>
        /// Looks for ServerProjectMapping entries in the LocalWS.xml file under the roaming
        /// application-data folder. It takes the first entry matching server and folder path, and
        /// failing that the first matching database and folder path, both ignoring case. Returns
        /// null when the file is absent, nothing matches or reading fails.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types")]
        private static string FindExistingVaultMapping(string vaultFolderPath, string serverName, string vaultDatabase)
        {
            try
            {
                var localWsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "Autodesk", "AutoCAD Plant 3D", "LocalWS.xml");
                if (!File.Exists(localWsPath)) return null;

                var mappings = System.Xml.Linq.XDocument.Load(localWsPath)
                    .Descendants("ServerProjectMapping").ToList();

                var mapping = mappings.Select(m => new
                    {
                        Server = (string)m.Attribute("Server") ?? string.Empty,
                        ServerPath = (string)m.Attribute("ServerPath") ?? string.Empty,
                        Database = (string)m.Attribute("Database") ?? string.Empty,
                        LocalPath = (string)m.Attribute("LocalPath")
                    })
                    .FirstOrDefault(m =>
                        string.Equals(m.Server, serverName, StringComparison.OrdinalIgnoreCase)
                        && string.Equals(m.ServerPath, vaultFolderPath, StringComparison.OrdinalIgnoreCase))?.LocalPath;
                if (!string.IsNullOrEmpty(mapping)) return mapping;

                return mappings.Select(m => new
                    {
                        ServerPath = (string)m.Attribute("ServerPath") ?? string.Empty,
                        Database = (string)m.Attribute("Database") ?? string.Empty,
                        LocalPath = (string)m.Attribute("LocalPath")
                    })
                    .FirstOrDefault(m =>
                        string.Equals(m.Database, vaultDatabase, StringComparison.OrdinalIgnoreCase)
                        && string.Equals(m.ServerPath, vaultFolderPath, StringComparison.OrdinalIgnoreCase))?.LocalPath;
            }
            catch (Exception ex)
            {
                Log.Warn("Could not read Vault LocalWS.xml mapping: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Puts the command-line project at the top of the recent list, replacing any entry with
        /// the same path, and selects it. The display name is the resolved name, else the raw
        /// project value. For Normal with a project value, the path is that value. In all other
        /// cases the path is the project value, or the display text when there is none.
        /// </summary>
        private void ApplyProjectOption(CommandLineOptions options)
        {
            var projectDisplay = options.ProjectNameResolved ?? options.Project ?? string.Empty;

            if (options.Platform == PlatformType.Normal)
            {
                var projectFile = options.Project;
                if (projectFile != null)
                {
                    var item = new ProjectComboItem(projectDisplay, projectFile);
                    _currentProject = item;

                    _recentProjects.RemoveAll(p => string.Equals(p.Path, projectFile, StringComparison.OrdinalIgnoreCase));
                    _recentProjects.Insert(0, item);
                    PopulateProjectComboItems(item);
                    return;
                }
            }

            var simpleProject = new ProjectComboItem(projectDisplay, options.Project ?? projectDisplay);
            _currentProject = simpleProject;
            _recentProjects.RemoveAll(p => string.Equals(p.Path, simpleProject.Path, StringComparison.OrdinalIgnoreCase));
            _recentProjects.Insert(0, simpleProject);
            PopulateProjectComboItems(simpleProject);
        }

        /// <summary>
        /// Ticks tree drawings whose normalized full path is in the requested set and removes each
        /// found path from the set. Anything left afterwards was not found and is reported when
        /// messages are allowed. The paths to matching nodes are expanded only when messages are
        /// allowed.
        /// </summary>
        private void ApplyDrawingSelections(IEnumerable<string> drawingPaths, string projectDirectory, bool allowMessages)
        {
            var normalizedTargets = new HashSet<string>(
                drawingPaths
                    .Select(_drawingProvider.NormalizeDrawingPath)
                    .Where(p => !string.IsNullOrWhiteSpace(p)),
                StringComparer.OrdinalIgnoreCase);

            foreach (TreeListNode node in treeDrawings.Nodes)
            {
                ApplyDrawingSelection(node, normalizedTargets, projectDirectory, expandCheckedNodes: allowMessages);
            }

            if (allowMessages && normalizedTargets.Any())
            {
                AppDialogs.ShowDrawingsNotFoundWarning(normalizedTargets);
            }
        }

        /// <summary>
        /// Recurses through every node and compares only nodes with a DrawingRecord Tag. A matching
        /// node and all its ancestors are marked checked.
        /// </summary>
        private void ApplyDrawingSelection(TreeListNode node, HashSet<string> normalizedTargets, string projectDirectory, bool expandCheckedNodes)
        {
            if (node.Tag is DrawingRecord record)
            {
                var fullPath = _drawingProvider.GetDrawingFullPath(record, projectDirectory);
                var normalized = _drawingProvider.NormalizeDrawingPath(fullPath);
                if (!string.IsNullOrWhiteSpace(normalized) && normalizedTargets.Contains(normalized))
                {
                    node.Checked = true;
                    CheckParentNodes(node);
                    if (expandCheckedNodes)
                    {
                        ExpandNodePath(node);
                    }

                    normalizedTargets.Remove(normalized);
                }
            }

            foreach (TreeListNode child in node.Nodes)
            {
                ApplyDrawingSelection(child, normalizedTargets, projectDirectory, expandCheckedNodes);
            }
        }

        private static void CheckParentNodes(TreeListNode node)
        {
            var parent = node.ParentNode;
            while (parent != null)
            {
                parent.Checked = true;
                parent = parent.ParentNode;
            }
        }

        private static void ExpandNodePath(TreeListNode node)
        {
            var current = node;
            while (current != null)
            {
                current.Expanded = true;
                current = current.ParentNode;
            }
        }

        private void InitializeWorkspaceManager()
        {
            _workspaceService.LoadWorkspace(this);
        }
        
        /// <summary>
        /// Unsubscribes the static language event so this form is not called after closing, saves
        /// the workspace, stops the watcher and removes temp profiles left by cloud sessions.
        /// </summary>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            PlantToolResources.PlantToolsLanguageChanged -= OnCurrentLanguageChanged;
            _workspaceService.SaveWorkspace(this);
            StopBatchProgressTracking();

            CloudCliConsole.CleanOrphanedTempProfiles();
        }

        /// <summary>
        /// Reapplies the captions and the version text after a language switch. Failures are
        /// logged, so a bad resource does not break the form.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types")]
        private void OnCurrentLanguageChanged(object sender, EventArgs e)
        {
            try
            {
                Localize();
                UpdateStatusBar();
            }
#pragma warning disable CA1031
            catch(Exception ex)
#pragma warning restore CA1031
            {
                Log.Error("Failed to update language", ex);
            }
        }

        /// <summary>
        /// The menu glyphs are taken by key from a 32-bit ImageList.
        /// </summary>
        private void InitializeMenuIcons()
        {
            var imageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
            imageList.Images.Add("Project_Setup", PlantToolsResources.Project_Setup);
            imageList.Images.Add("PlantProject_Setup", PlantToolsResources.PlantProjectSetup);

            _settingsMenuItem.Glyph = imageList.Images["Project_Setup"];
            _plantProjectSetupMenuItem.Glyph = imageList.Images["PlantProject_Setup"];
        }

        /// <summary>
        /// Runs the settings dialog modally, then rebuilds the title because it shows the
        /// configured AutoCAD version.
        /// </summary>
        private void OnSettingsMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        { 
            using (var settingsForm = new SettingsForm()) settingsForm.ShowDialog();
            SetDialogTitle();
        }

        /// <summary>
        /// Runs the project setup dialog modally, then refreshes the version label in the status
        /// bar.
        /// </summary>
        private void OnPlantProjectSetupMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using var developmentSetup = new PlantProjectSetup(ModuleKey.PB, PlantToolsResources.ApplicationIconPB);
            developmentSetup.ShowDialog();
            UpdateStatusBar();
        }

        private void OnExitMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            Close();
        }

        private void OnHelpMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowHelp();
        }

        private void OnMainForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
        }

        private void OnMainForm_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            // Help is shown here, so the form does not go on into context-help mode.
            e.Cancel = true;
            ShowHelp();
        }

        /// <summary>
        /// Help failures are only logged.
        /// </summary>
        private void ShowHelp()
        {
            try
            {
                HelpViewer.ShowHelp(PlantToolsResources.ID_MENU_PlantBatchExe_HelpSource);
            }
#pragma warning disable CA1031
            catch (Exception e)
#pragma warning restore CA1031
            {
                Log.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Win32 EnableWindow blocks mouse and keyboard input to the form while awaited work runs.
        /// Callers re-enable the form in finally blocks.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool EnableWindow(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool bEnable);

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a three-row table holds the project group, which fills the remaining
        /// height, the configuration name group and a right-to-left button row. The bar manager
        /// adds a File/Help menu and a status bar with version and message items. The PID and 3D
        /// boxes start checked. Close is the form's cancel button, so Escape closes the form.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            layoutRoot = new System.Windows.Forms.TableLayoutPanel();
            grpProjectDrawings = new DevExpress.XtraEditors.GroupControl();
            layoutProject = new System.Windows.Forms.TableLayoutPanel();
            lblProject = new DevExpress.XtraEditors.LabelControl();
            cmbProject = new DevExpress.XtraEditors.ImageComboBoxEdit();
            lblCategories = new DevExpress.XtraEditors.LabelControl();
            panelCategories = new System.Windows.Forms.FlowLayoutPanel();
            chkPnid = new DevExpress.XtraEditors.CheckEdit();
            chk3d = new DevExpress.XtraEditors.CheckEdit();
            chkOrtho = new DevExpress.XtraEditors.CheckEdit();
            chkIso = new DevExpress.XtraEditors.CheckEdit();
            tabMain = new DevExpress.XtraTab.XtraTabControl();
            tabProjects = new DevExpress.XtraTab.XtraTabPage();
            panelProjects = new DevExpress.XtraEditors.PanelControl();
            treeProjects = new DevExpress.XtraTreeList.TreeList();
            treeListColumnProjects = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            tabDrawings = new DevExpress.XtraTab.XtraTabPage();
            panelDrawings = new DevExpress.XtraEditors.PanelControl();
            treeDrawings = new FenroNor.DevExpressUtils.TreeListFindControl();
            treeListColumnDrawings = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            grpBatchConfiguration = new DevExpress.XtraEditors.GroupControl();
            layoutBatchName = new System.Windows.Forms.TableLayoutPanel();
            lblName = new DevExpress.XtraEditors.LabelControl();
            txtBatchConfigName = new DevExpress.XtraEditors.ComboBoxEdit();
            panelButtons = new System.Windows.Forms.FlowLayoutPanel();
            btnExecute = new DevExpress.XtraEditors.SimpleButton();
            btnClose = new DevExpress.XtraEditors.SimpleButton();
            barManager = new DevExpress.XtraBars.BarManager(components);
            mainMenu = new DevExpress.XtraBars.Bar();
            statusBar = new DevExpress.XtraBars.Bar();
            _fileMenu = new DevExpress.XtraBars.BarSubItem();
            _helpMenu = new DevExpress.XtraBars.BarSubItem();
            _settingsMenuItem = new DevExpress.XtraBars.BarButtonItem();
            _plantProjectSetupMenuItem = new DevExpress.XtraBars.BarButtonItem();
            _exitMenuItem = new DevExpress.XtraBars.BarButtonItem();
            _helpMenuItem = new DevExpress.XtraBars.BarButtonItem();
            statusVersionLabel = new DevExpress.XtraBars.BarStaticItem();
            statusMessageLabel = new DevExpress.XtraBars.BarStaticItem();
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            layoutRoot.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)grpProjectDrawings).BeginInit();
            grpProjectDrawings.SuspendLayout();
            layoutProject.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)cmbProject.Properties).BeginInit();
            panelCategories.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)chkPnid.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)chk3d.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)chkOrtho.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)chkIso.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)tabMain).BeginInit();
            tabMain.SuspendLayout();
            tabProjects.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)panelProjects).BeginInit();
            panelProjects.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)treeProjects).BeginInit();
            tabDrawings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)panelDrawings).BeginInit();
            panelDrawings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)treeDrawings).BeginInit();
            ((System.ComponentModel.ISupportInitialize)grpBatchConfiguration).BeginInit();
            grpBatchConfiguration.SuspendLayout();
            layoutBatchName.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)txtBatchConfigName.Properties).BeginInit();
            panelButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)barManager).BeginInit();
            SuspendLayout();
            // 
            // layoutRoot
            // 
            layoutRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            layoutRoot.Controls.Add(grpProjectDrawings, 0, 0);
            layoutRoot.Controls.Add(grpBatchConfiguration, 0, 1);
            layoutRoot.Controls.Add(panelButtons, 0, 2);
            layoutRoot.Dock = System.Windows.Forms.DockStyle.Fill;
            layoutRoot.Location = new System.Drawing.Point(0, 0);
            layoutRoot.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            layoutRoot.Name = "layoutRoot";
            layoutRoot.Padding = new System.Windows.Forms.Padding(12, 12, 12, 12);
            layoutRoot.RowCount = 3;
            layoutRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            layoutRoot.RowStyles.Add(new System.Windows.Forms.RowStyle());
            layoutRoot.RowStyles.Add(new System.Windows.Forms.RowStyle());
            layoutRoot.Size = new System.Drawing.Size(747, 654);
            layoutRoot.TabIndex = 0;
            // 
            // grpProjectDrawings
            // 
            grpProjectDrawings.Controls.Add(layoutProject);
            grpProjectDrawings.Dock = System.Windows.Forms.DockStyle.Fill;
            grpProjectDrawings.Location = new System.Drawing.Point(16, 16);
            grpProjectDrawings.Margin = new System.Windows.Forms.Padding(4, 4, 4, 9);
            grpProjectDrawings.Name = "grpProjectDrawings";
            grpProjectDrawings.Padding = new System.Windows.Forms.Padding(10, 10, 10, 10);
            grpProjectDrawings.Size = new System.Drawing.Size(715, 445);
            grpProjectDrawings.TabIndex = 0;
            grpProjectDrawings.Text = "Project && Drawings";
            // 
            // layoutProject
            // 
            layoutProject.ColumnCount = 1;
            layoutProject.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            layoutProject.Controls.Add(lblProject, 0, 0);
            layoutProject.Controls.Add(cmbProject, 0, 1);
            layoutProject.Controls.Add(lblCategories, 0, 2);
            layoutProject.Controls.Add(panelCategories, 0, 3);
            layoutProject.Controls.Add(tabMain, 0, 4);
            layoutProject.Dock = System.Windows.Forms.DockStyle.Fill;
            layoutProject.Location = new System.Drawing.Point(12, 44);
            layoutProject.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            layoutProject.Name = "layoutProject";
            layoutProject.RowCount = 5;
            layoutProject.RowStyles.Add(new System.Windows.Forms.RowStyle());
            layoutProject.RowStyles.Add(new System.Windows.Forms.RowStyle());
            layoutProject.RowStyles.Add(new System.Windows.Forms.RowStyle());
            layoutProject.RowStyles.Add(new System.Windows.Forms.RowStyle());
            layoutProject.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            layoutProject.Size = new System.Drawing.Size(691, 389);
            layoutProject.TabIndex = 0;
            // 
            // lblProject
            // 
            lblProject.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F);
            lblProject.Appearance.Options.UseFont = true;
            lblProject.Location = new System.Drawing.Point(4, 4);
            lblProject.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            lblProject.Name = "lblProject";
            lblProject.Size = new System.Drawing.Size(54, 25);
            lblProject.TabIndex = 0;
            lblProject.Text = "Project";
            // 
            // cmbProject
            // 
            cmbProject.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            cmbProject.Location = new System.Drawing.Point(4, 37);
            cmbProject.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            cmbProject.Name = "cmbProject";
            cmbProject.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            cmbProject.Size = new System.Drawing.Size(683, 26);
            cmbProject.TabIndex = 1;
            // 
            // lblCategories
            // 
            lblCategories.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F);
            lblCategories.Appearance.Options.UseFont = true;
            lblCategories.Location = new System.Drawing.Point(4, 71);
            lblCategories.Margin = new System.Windows.Forms.Padding(4, 4, 4, 0);
            lblCategories.Name = "lblCategories";
            lblCategories.Size = new System.Drawing.Size(84, 25);
            lblCategories.TabIndex = 2;
            lblCategories.Text = "Categories";
            // 
            // panelCategories
            // 
            panelCategories.AutoSize = true;
            panelCategories.Controls.Add(chkPnid);
            panelCategories.Controls.Add(chk3d);
            panelCategories.Controls.Add(chkOrtho);
            panelCategories.Controls.Add(chkIso);
            panelCategories.Dock = System.Windows.Forms.DockStyle.Fill;
            panelCategories.Location = new System.Drawing.Point(0, 100);
            panelCategories.Margin = new System.Windows.Forms.Padding(0, 4, 4, 4);
            panelCategories.Name = "panelCategories";
            panelCategories.Size = new System.Drawing.Size(687, 35);
            panelCategories.TabIndex = 3;
            // 
            // chkPnid
            // 
            chkPnid.EditValue = true;
            chkPnid.Location = new System.Drawing.Point(4, 4);
            chkPnid.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            chkPnid.Name = "chkPnid";
            chkPnid.Properties.Caption = "P&&ID";
            chkPnid.Size = new System.Drawing.Size(75, 27);
            chkPnid.TabIndex = 0;
            // 
            // chk3d
            // 
            chk3d.EditValue = true;
            chk3d.Location = new System.Drawing.Point(87, 4);
            chk3d.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            chk3d.Name = "chk3d";
            chk3d.Properties.Caption = "3D";
            chk3d.Size = new System.Drawing.Size(75, 27);
            chk3d.TabIndex = 1;
            // 
            // chkOrtho
            // 
            chkOrtho.Location = new System.Drawing.Point(170, 4);
            chkOrtho.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            chkOrtho.Name = "chkOrtho";
            chkOrtho.Properties.Caption = "Ortho";
            chkOrtho.Size = new System.Drawing.Size(75, 27);
            chkOrtho.TabIndex = 2;
            // 
            // chkIso
            // 
            chkIso.Location = new System.Drawing.Point(253, 4);
            chkIso.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            chkIso.Name = "chkIso";
            chkIso.Properties.Caption = "Iso";
            chkIso.Size = new System.Drawing.Size(75, 27);
            chkIso.TabIndex = 3;
            // 
            // tabMain
            // 
            tabMain.Dock = System.Windows.Forms.DockStyle.Fill;
            tabMain.Location = new System.Drawing.Point(4, 143);
            tabMain.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            tabMain.Name = "tabMain";
            tabMain.SelectedTabPage = tabProjects;
            tabMain.Size = new System.Drawing.Size(683, 242);
            tabMain.TabIndex = 4;
            tabMain.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { tabProjects, tabDrawings });
            // 
            // tabProjects
            // 
            tabProjects.Controls.Add(panelProjects);
            tabProjects.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            tabProjects.Name = "tabProjects";
            tabProjects.Size = new System.Drawing.Size(681, 207);
            tabProjects.Text = "Projects";
            // 
            // panelProjects
            // 
            panelProjects.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelProjects.Controls.Add(treeProjects);
            panelProjects.Dock = System.Windows.Forms.DockStyle.Fill;
            panelProjects.Location = new System.Drawing.Point(0, 0);
            panelProjects.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            panelProjects.Name = "panelProjects";
            panelProjects.Size = new System.Drawing.Size(681, 207);
            panelProjects.TabIndex = 0;
            // 
            // treeProjects
            // 
            treeProjects.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] { treeListColumnProjects });
            treeProjects.Dock = System.Windows.Forms.DockStyle.Fill;
            treeProjects.FixedLineWidth = 3;
            treeProjects.HorzScrollStep = 4;
            treeProjects.Location = new System.Drawing.Point(0, 0);
            treeProjects.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            treeProjects.MinWidth = 30;
            treeProjects.Name = "treeProjects";
            treeProjects.OptionsBehavior.Editable = false;
            treeProjects.OptionsSelection.EnableAppearanceFocusedCell = false;
            treeProjects.OptionsView.ShowColumns = false;
            treeProjects.OptionsView.ShowIndicator = false;
            treeProjects.Size = new System.Drawing.Size(681, 207);
            treeProjects.TabIndex = 0;
            treeProjects.TreeLevelWidth = 27;
            // 
            // treeListColumnProjects
            // 
            treeListColumnProjects.Caption = "Name";
            treeListColumnProjects.FieldName = "Name";
            treeListColumnProjects.MinWidth = 30;
            treeListColumnProjects.Name = "treeListColumnProjects";
            treeListColumnProjects.Visible = true;
            treeListColumnProjects.VisibleIndex = 0;
            treeListColumnProjects.Width = 112;
            // 
            // tabDrawings
            // 
            tabDrawings.Controls.Add(panelDrawings);
            tabDrawings.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            tabDrawings.Name = "tabDrawings";
            tabDrawings.Size = new System.Drawing.Size(676, 135);
            tabDrawings.Text = "Drawings";
            // 
            // panelDrawings
            // 
            panelDrawings.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            panelDrawings.Controls.Add(treeDrawings);
            panelDrawings.Dock = System.Windows.Forms.DockStyle.Fill;
            panelDrawings.Location = new System.Drawing.Point(0, 0);
            panelDrawings.Margin = new System.Windows.Forms.Padding(0);
            panelDrawings.Name = "panelDrawings";
            panelDrawings.Size = new System.Drawing.Size(676, 135);
            panelDrawings.TabIndex = 0;
            // 
            // treeDrawings
            // 
            treeDrawings.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] { treeListColumnDrawings });
            treeDrawings.Dock = System.Windows.Forms.DockStyle.Fill;
            treeDrawings.FixedLineWidth = 3;
            treeDrawings.HorzScrollStep = 4;
            treeDrawings.Location = new System.Drawing.Point(0, 0);
            treeDrawings.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            treeDrawings.MinWidth = 30;
            treeDrawings.Name = "treeDrawings";
            treeDrawings.OptionsBehavior.Editable = false;
            treeDrawings.OptionsFilter.ExpandNodesOnFiltering = true;
            treeDrawings.OptionsFilter.ShowAllValuesInFilterPopup = true;
            treeDrawings.OptionsFind.AllowIncrementalSearch = true;
            treeDrawings.OptionsFind.AlwaysVisible = true;
            treeDrawings.OptionsFind.ExpandNodesOnIncrementalSearch = true;
            treeDrawings.OptionsFind.FindMode = DevExpress.XtraTreeList.FindMode.FindClick;
            treeDrawings.OptionsFind.ShowClearButton = false;
            treeDrawings.OptionsFind.ShowCloseButton = false;
            treeDrawings.OptionsFind.ShowFindButton = false;
            treeDrawings.OptionsMenu.EnableColumnMenu = false;
            treeDrawings.OptionsMenu.EnableFooterMenu = false;
            treeDrawings.OptionsMenu.ShowExpandCollapseItems = false;
            treeDrawings.OptionsNavigation.MoveOnEdit = false;
            treeDrawings.OptionsSelection.EnableAppearanceFocusedCell = false;
            treeDrawings.OptionsSelection.KeepSelectedOnClick = false;
            treeDrawings.OptionsSelection.MultiSelect = true;
            treeDrawings.OptionsSelection.MultiSelectMode = DevExpress.XtraTreeList.TreeListMultiSelectMode.CellSelect;
            treeDrawings.OptionsSelection.UseIndicatorForSelection = true;
            treeDrawings.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.RowFocus;
            treeDrawings.OptionsView.ShowBandsMode = DevExpress.Utils.DefaultBoolean.False;
            treeDrawings.OptionsView.ShowColumns = false;
            treeDrawings.OptionsView.ShowFilterPanelMode = DevExpress.XtraTreeList.ShowFilterPanelMode.Never;
            treeDrawings.OptionsView.ShowIndicator = false;
            treeDrawings.SearchText = "";
            treeDrawings.Size = new System.Drawing.Size(676, 135);
            treeDrawings.TabIndex = 0;
            treeDrawings.TreeLevelWidth = 27;
            treeDrawings.UseOnOffToggle = false;
            // 
            // treeListColumnDrawings
            // 
            treeListColumnDrawings.Caption = "Name";
            treeListColumnDrawings.FieldName = "Name";
            treeListColumnDrawings.MinWidth = 30;
            treeListColumnDrawings.Name = "treeListColumnDrawings";
            treeListColumnDrawings.Visible = true;
            treeListColumnDrawings.VisibleIndex = 0;
            treeListColumnDrawings.Width = 112;
            // 
            // grpBatchConfiguration
            // 
            grpBatchConfiguration.AutoSize = true;
            grpBatchConfiguration.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            grpBatchConfiguration.Controls.Add(layoutBatchName);
            grpBatchConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
            grpBatchConfiguration.Location = new System.Drawing.Point(16, 470);
            grpBatchConfiguration.Margin = new System.Windows.Forms.Padding(4, 0, 4, 9);
            grpBatchConfiguration.MinimumSize = new System.Drawing.Size(0, 105);
            grpBatchConfiguration.Name = "grpBatchConfiguration";
            grpBatchConfiguration.Padding = new System.Windows.Forms.Padding(10, 10, 10, 10);
            grpBatchConfiguration.Size = new System.Drawing.Size(715, 105);
            grpBatchConfiguration.TabIndex = 1;
            grpBatchConfiguration.Text = "Batch Configuration Name";
            // 
            // layoutBatchName
            // 
            layoutBatchName.AutoSize = true;
            layoutBatchName.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            layoutBatchName.ColumnCount = 2;
            layoutBatchName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            layoutBatchName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            layoutBatchName.Controls.Add(lblName, 0, 0);
            layoutBatchName.Controls.Add(txtBatchConfigName, 1, 0);
            layoutBatchName.Dock = System.Windows.Forms.DockStyle.Fill;
            layoutBatchName.Location = new System.Drawing.Point(12, 44);
            layoutBatchName.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            layoutBatchName.Name = "layoutBatchName";
            layoutBatchName.RowCount = 1;
            layoutBatchName.RowStyles.Add(new System.Windows.Forms.RowStyle());
            layoutBatchName.Size = new System.Drawing.Size(691, 49);
            layoutBatchName.TabIndex = 0;
            // 
            // lblName
            // 
            lblName.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F);
            lblName.Appearance.Options.UseFont = true;
            lblName.Location = new System.Drawing.Point(4, 10);
            lblName.Margin = new System.Windows.Forms.Padding(4, 10, 4, 4);
            lblName.Name = "lblName";
            lblName.Size = new System.Drawing.Size(47, 25);
            lblName.TabIndex = 0;
            lblName.Text = "Name";
            // 
            // txtBatchConfigName
            // 
            txtBatchConfigName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtBatchConfigName.Location = new System.Drawing.Point(59, 4);
            txtBatchConfigName.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            txtBatchConfigName.Name = "txtBatchConfigName";
            txtBatchConfigName.Properties.AutoComplete = false;
            txtBatchConfigName.Properties.CycleOnDblClick = false;
            txtBatchConfigName.Size = new System.Drawing.Size(628, 26);
            txtBatchConfigName.TabIndex = 1;
            // 
            // panelButtons
            // 
            panelButtons.AutoSize = true;
            panelButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            panelButtons.Controls.Add(btnExecute);
            panelButtons.Controls.Add(btnClose);
            panelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            panelButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            panelButtons.Location = new System.Drawing.Point(16, 588);
            panelButtons.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            panelButtons.Name = "panelButtons";
            panelButtons.Padding = new System.Windows.Forms.Padding(0, 4, 0, 4);
            panelButtons.Size = new System.Drawing.Size(715, 50);
            panelButtons.TabIndex = 2;
            panelButtons.WrapContents = false;
            // 
            // btnExecute
            // 
            btnExecute.Location = new System.Drawing.Point(619, 8);
            btnExecute.Margin = new System.Windows.Forms.Padding(6, 4, 6, 4);
            btnExecute.Name = "btnExecute";
            btnExecute.Size = new System.Drawing.Size(90, 34);
            btnExecute.TabIndex = 0;
            btnExecute.Text = "Execute";
            // 
            // btnClose
            // 
            btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnClose.Location = new System.Drawing.Point(517, 8);
            btnClose.Margin = new System.Windows.Forms.Padding(6, 4, 6, 4);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(90, 34);
            btnClose.TabIndex = 1;
            btnClose.Text = "Close";
            btnClose.Click += OnCloseButtonClick;
            // 
            // barManager
            // 
            barManager.AllowCustomization = false;
            barManager.AllowQuickCustomization = false;
            barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] { mainMenu, statusBar });
            barManager.DockControls.Add(barDockControlTop);
            barManager.DockControls.Add(barDockControlBottom);
            barManager.DockControls.Add(barDockControlLeft);
            barManager.DockControls.Add(barDockControlRight);
            barManager.Form = this;
            barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { _fileMenu, _helpMenu, _settingsMenuItem, _plantProjectSetupMenuItem, _exitMenuItem, _helpMenuItem, statusVersionLabel, statusMessageLabel });
            barManager.MainMenu = mainMenu;
            barManager.MaxItemId = 8;
            barManager.StatusBar = statusBar;
            // 
            // mainMenu
            // 
            mainMenu.BarName = "Main menu";
            mainMenu.DockCol = 0;
            mainMenu.DockRow = 0;
            mainMenu.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            mainMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.None, _fileMenu, "", false, false, true, 0),
                new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.None, _helpMenu, "", false, false, true, 0) });
            mainMenu.OptionsBar.AllowQuickCustomization = false;
            mainMenu.OptionsBar.DisableClose = true;
            mainMenu.OptionsBar.DisableCustomization = true;
            mainMenu.OptionsBar.DrawDragBorder = false;
            mainMenu.OptionsBar.MultiLine = true;
            mainMenu.OptionsBar.UseWholeRow = true;
            mainMenu.Text = "Main menu";
            // 
            // _fileMenu
            // 
            _fileMenu.Caption = "File";
            _fileMenu.Id = 0;
            _fileMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.None, _settingsMenuItem, "", false, false, true, 0),
                new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.None, _plantProjectSetupMenuItem, "", false, false, true, 0),
                new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.None, _exitMenuItem, "", true, false, true, 0) });
            _fileMenu.Name = "_fileMenu";
            // 
            // _settingsMenuItem
            // 
            _settingsMenuItem.Caption = "Settings";
            _settingsMenuItem.Id = 2;
            _settingsMenuItem.Name = "_settingsMenuItem";
            _settingsMenuItem.ItemClick += OnSettingsMenuItem_Click;
            // 
            // _plantProjectSetupMenuItem
            // 
            _plantProjectSetupMenuItem.Caption = "Plant Project Setup";
            _plantProjectSetupMenuItem.Id = 3;
            _plantProjectSetupMenuItem.Name = "_plantProjectSetupMenuItem";
            _plantProjectSetupMenuItem.ItemClick += OnPlantProjectSetupMenuItem_Click;
            // 
            // _exitMenuItem
            // 
            _exitMenuItem.Caption = "Exit";
            _exitMenuItem.Id = 4;
            _exitMenuItem.Name = "_exitMenuItem";
            _exitMenuItem.ItemClick += OnExitMenuItem_Click;
            // 
            // _helpMenu
            // 
            _helpMenu.Caption = "Help";
            _helpMenu.Id = 1;
            _helpMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.None, _helpMenuItem, "", false, false, true, 0) });
            _helpMenu.Name = "_helpMenu";
            // 
            // _helpMenuItem
            // 
            _helpMenuItem.Caption = "Help";
            _helpMenuItem.Id = 5;
            _helpMenuItem.Name = "_helpMenuItem";
            _helpMenuItem.ItemClick += OnHelpMenuItem_Click;
            // 
            // statusBar
            // 
            statusBar.BarName = "Status bar";
            statusBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            statusBar.DockCol = 0;
            statusBar.DockRow = 0;
            statusBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            statusBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                new DevExpress.XtraBars.LinkPersistInfo(statusVersionLabel),
                new DevExpress.XtraBars.LinkPersistInfo(statusMessageLabel, true) });
            statusBar.OptionsBar.AllowQuickCustomization = false;
            statusBar.OptionsBar.DrawDragBorder = false;
            statusBar.OptionsBar.UseWholeRow = true;
            statusBar.Text = "Status bar";
            // 
            // statusVersionLabel
            // 
            statusVersionLabel.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            statusVersionLabel.Caption = "Version 9.1.0.4754 is up-to-date";
            statusVersionLabel.Id = 0;
            statusVersionLabel.Name = "statusVersionLabel";
            // 
            // statusMessageLabel
            // 
            statusMessageLabel.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            statusMessageLabel.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
            statusMessageLabel.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            statusMessageLabel.Id = 1;
            statusMessageLabel.Name = "statusMessageLabel";
            // 
            // barDockControlTop
            // 
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            barDockControlTop.Location = new System.Drawing.Point(0, 0);
            barDockControlTop.Manager = barManager;
            barDockControlTop.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            barDockControlTop.Size = new System.Drawing.Size(747, 0);
            // 
            // barDockControlBottom
            // 
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            barDockControlBottom.Location = new System.Drawing.Point(0, 654);
            barDockControlBottom.Manager = barManager;
            barDockControlBottom.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            barDockControlBottom.Size = new System.Drawing.Size(747, 30);
            // 
            // barDockControlLeft
            // 
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            barDockControlLeft.Manager = barManager;
            barDockControlLeft.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            barDockControlLeft.Size = new System.Drawing.Size(0, 654);
            // 
            // barDockControlRight
            // 
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            barDockControlRight.Location = new System.Drawing.Point(747, 0);
            barDockControlRight.Manager = barManager;
            barDockControlRight.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            barDockControlRight.Size = new System.Drawing.Size(0, 654);
            // 
            // MainForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(9F, 19F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnClose;
            ClientSize = new System.Drawing.Size(747, 684);
            Controls.Add(layoutRoot);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            HelpButton = true;
            Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            MinimumSize = new System.Drawing.Size(749, 731);
            Name = "MainForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "PlantBatch";
            layoutRoot.ResumeLayout(false);
            layoutRoot.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)grpProjectDrawings).EndInit();
            grpProjectDrawings.ResumeLayout(false);
            layoutProject.ResumeLayout(false);
            layoutProject.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)cmbProject.Properties).EndInit();
            panelCategories.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)chkPnid.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)chk3d.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)chkOrtho.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)chkIso.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)tabMain).EndInit();
            tabMain.ResumeLayout(false);
            tabProjects.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)panelProjects).EndInit();
            panelProjects.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)treeProjects).EndInit();
            tabDrawings.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)panelDrawings).EndInit();
            panelDrawings.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)treeDrawings).EndInit();
            ((System.ComponentModel.ISupportInitialize)grpBatchConfiguration).EndInit();
            grpBatchConfiguration.ResumeLayout(false);
            grpBatchConfiguration.PerformLayout();
            layoutBatchName.ResumeLayout(false);
            layoutBatchName.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)txtBatchConfigName.Properties).EndInit();
            panelButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)barManager).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Combo value for a recent project. ToString returns DisplayText, and wherever items are
        /// matched their paths are compared ignoring case.
        /// </summary>
        private sealed class ProjectComboItem
        {
            public ProjectComboItem(string displayText, string path)
            {
                DisplayText = displayText;
                Path = path;
            }

            public string DisplayText { get; }

            public string Path { get; }

            public override string ToString() => DisplayText;
        }

        /// <summary>
        /// Binds a category's title, its database file name in the project folder and its checkbox.
        /// The file name also picks the category icon and whether the iso grouping is used.
        /// </summary>
        private sealed class DrawingCategory
        {
            public DrawingCategory(string title, string databaseFileName, CheckEdit checkBox)
            {
                Title = title;
                DatabaseFileName = databaseFileName;
                CheckBox = checkBox;
            }

            public string Title { get; }

            public string DatabaseFileName { get; }

            public CheckEdit CheckBox { get; }
        }

        /// <summary>
        /// Values of the four fixed combo entries. OnProjectSelectionChanged tells them apart from
        /// projects by type.
        /// </summary>
        private enum ProjectItemType
        {
            OpenProject,
            OpenCollaboration,
            OpenVault,
            Divider
        }

        /// <summary>
        /// None means the name box is in selection mode. Copy and Rename mean an inline edit is in
        /// progress.
        /// </summary>
        private enum BatchConfigurationEditMode
        {
            None,
            Copy,
            Rename
        }
    }
}
