// Stand-in for the maker's shared resources library: the English texts, images and icons the
// program reads. Texts are written fresh from each member's name and use; images and icons are
// blank placeholders made in code once.
using System.Drawing.Imaging;

namespace FenroNor.PlantToolResources.Resources
{
    /// <summary>
    /// Texts whose names are also type names the program's files use (System.IO.File). They sit in
    /// this base class so a file importing the resources with "using static" does not import them
    /// (that directive imports only members declared in the named class itself), while
    /// PlantToolsResources.File still reads them.
    /// </summary>
    public abstract class PlantToolsResourcesTypeNamedTexts
    {
        public static string File => "File";
    }

    public sealed class PlantToolsResources : PlantToolsResourcesTypeNamedTexts
    {
        private PlantToolsResources()
        {
        }

        private static readonly string NL = Environment.NewLine;

        // ---- Application -------------------------------------------------------------------

        public static string ApplicationPB_Name => "Project Batch Processor";
        public static string ModuleVersion_Status_ActualUsed => "Version {0} (in use)";
        public static string PB_StatusBarText => "Status Bar";

        // ---- General words and captions ----------------------------------------------------

        public static string OK => "OK";
        public static string Cancel => "Cancel";
        public static string Close => "Close";
        public static string Update => "Update";
        public static string Name => "Name";
        public static string NameColumn => "Name";
        public static string DescriptionText => "Description";
        public static string ErrorText => "Error";
        public static string SettingsText => "Settings";
        public static string ExitText => "Exit";
        public static string HelpText => "Help";
        public static string Project => "Project";
        public static string Projects => "Projects";
        public static string Drawings => "Drawings";
        public static string PlantProjectSetup_Text => "Plant Project Setup";
        public static string AutoCADVersion => "AutoCAD version";
        public static string V2022 => "2022";
        public static string V2023 => "2023";
        public static string V2024 => "2024";
        public static string V2025 => "2025";
        public static string V2026 => "2026";
        public static string V2027 => "2027";

        // ---- Drawing categories (their names, without '&' and upper-cased, are PID, 3D, ORTHO, ISO)

        public static string General_Categories => "Categories";
        public static string General_CategoryPID => "P&ID";
        public static string General_Category3D => "3D";
        public static string General_CategoryOrtho => "Ortho";
        public static string General_CategoryIso => "Iso";
        public static string PID => "P&ID";

        // ---- Project combo and file dialogs -----------------------------------------------

        public static string OpenMruProject => "Open project...";
        public static string PPM_OpenCollaborationProject => "Open collaboration project...";
        public static string PPM_OpenVaultProject => "Open Vault project...";
        public static string ProjectFileDialogFilter => "Project files (*.xml)|*.xml|All files (*.*)|*.*";
        public static string ProjectFileDialogFileName => "Project.xml";
        public static string PB_ExecutableFileDialogFilter =>
            "Programs (*.exe;*.bat;*.cmd)|*.exe;*.bat;*.cmd|All files (*.*)|*.*";
        public static string PB_ExecutableFileDialogTitle => "Select the executable to run";

        // ---- Cloud progress ----------------------------------------------------------------

        public static string PlantCloud_DownloaingPlantProject => "Downloading the plant project...";
        public static string DownloadingProgress => "Downloading {0}...";
        public static string IDS_PROGRESS_CHECKOUT_FORMAT_STRING => "Checking out {0}...";
        public static string PB_BatchProgress_UndoCheckout => "Undoing the check-out of {0}...";

        // ---- Main window -------------------------------------------------------------------

        public static string PB_ProjectAndDrawings => "Project and drawings";
        public static string PB_BatchConfigurationName => "Batch configuration";
        public static string PB_Execute => "Execute";
        public static string PB_ButtonToolTipEditConfiguration => "Edit the selected batch configuration";
        public static string PB_ButtonToolTipCopyConfiguration => "Copy the selected batch configuration";
        public static string PB_ButtonToolTipRenameConfiguration => "Rename the selected batch configuration";
        public static string PB_ButtonToolTipDeleteConfiguration => "Delete the selected batch configuration";
        public static string PB_ButtonToolTipCreateConfiguration => "Create a new batch configuration";
        public static string PB_ButtonToolTipSaveNewName => "Save the new name";
        public static string PB_StatusConfigurationDeleted => "Batch configuration '{0}' deleted.";
        public static string PB_StatusConfigurationCopied => "Batch configuration '{0}' copied to '{1}'.";
        public static string PB_StatusConfigurationRenamed => "Batch configuration '{0}' renamed to '{1}'.";
        public static string PB_BatchProgress_Fallback => "Running the batch on {0} drawing(s)...";
        public static string PB_BatchProgress_Live => "Processing drawing {0} of {1}: {2}";

        // ---- Batch configuration dialog ----------------------------------------------------

        public static string PB_BatchConfigFormTitle => "Batch Configuration";
        public static string PB_ExecArgOpt => "Executable, arguments and options";
        public static string PB_ContextMenuAddToBatch => "Add to batch";
        public static string PB_ContextMenuDeleteFromBatch => "Delete from batch";
        public static string PB_Executable => "Executable";
        public static string PB_ExecuteSeparately => "Execute separately for each drawing";
        public static string PB_RunInHiddenMode => "Run in hidden mode";
        public static string PB_Arguments => "Arguments";
        public static string PB_Scripts => "Scripts";
        public static string PB_PreScripts => "Pre script";
        public static string PB_ExecScript => "Exec script";
        public static string PB_PostScripts => "Post script";
        public static string PB_Batch => "Batch";
        public static string PB_Reference => "Reference";
        public static string PB_Variables => "Variables";
        public static string PB_CommonArguments => "Common arguments";
        public static string PB_BatchFileOptions => "Batch file options";
        public static string PB_RemoveBatchFile => "Remove the batch file after execution";
        public static string PB_KillExecutableWithDelay => "Kill the executable after a delay";
        public static string PB_KillDelaySeconds => "Delay (seconds)";
        public static string PB_DismissVaultUndoCheckoutDialog => "Dismiss the Vault undo check-out dialog automatically";
        public static string PB_ShowDialogBeforeExecutingScript => "Ask before executing the script";

        public static string PB_VariablesText => string.Join(NL, new[]
        {
            "Variables you can use in the executable, arguments and scripts:",
            "",
            "Drawing variables (one drawing: the drawing being processed, else the first selected one):",
            "[FileName]              drawing name without extension",
            "[FileNameExt]           drawing name with extension",
            "[FilePath]              folder of the drawing",
            "[FilePathAndName]       full path of the drawing without extension",
            "[FilePathAndNameExt]    full path of the drawing with extension",
            "",
            "All selected drawings, as a comma-separated list:",
            "[FileNameAll]  [FileNameExtAll]  [FilePathAll]",
            "[FilePathAndNameAll]  [FilePathAndNameExtAll]",
            "",
            "[DrawingIndex]          1-based number of the drawing being processed",
            "[DrawingCount]          number of selected drawings",
            "",
            "Project variables:",
            "[ProjectPath]           folder of the project file",
            "[ProjectName]           name of the project",
            "[ProjectPathAndName]    full path of the project file",
            "",
            "Files:",
            "[ScriptFile]            full path of the script file written for AutoCAD steps",
            "[StatusFile]            full path of the batch progress status file",
            "",
            "Date and time:",
            "[D:format]              current date, e.g. [D:YYYY-MM-DD] (YYYY, YY, MMMM, MM, DD)",
            "[T:format]              current time, e.g. [T:HH-MM-SS] (HH, MM, SS)",
            "",
            "Drawing and project variable names are not case-sensitive.",
        });

        public static string PB_CommonArgumentsText => string.Join(NL, new[]
        {
            "Arguments often given to AutoCAD:",
            "",
            "/b \"[ScriptFile]\"         runs the script file after start-up",
            "/p \"[ProjectPathAndName]\" opens the project on start-up",
            "/product <code>           starts AutoCAD as the given product",
            "/language <code>          starts AutoCAD in the given language, e.g. en-US",
            "/nologo                   starts without the splash screen",
            "",
            "Enclose paths that may contain spaces in double quotes.",
        });

        // ---- Settings dialog ---------------------------------------------------------------

        public static string PB_Options => "Options";
        public static string PB_NoCompletionDialog => "Do not show the completion dialog";
        public static string PB_DownloadOptions => "Tool files to download with cloud projects";
        public static string PB_DownloadNone => "None";
        public static string PB_DownloadZip => "Packed configuration (zip) only";
        public static string PB_DownloadAllPt => "Packed configuration and the project's tool files";
        public static string PB_DownloadAll => "All tool files";

        // ---- Help sources ------------------------------------------------------------------

        public static string ID_MENU_PlantBatchExe_HelpSource => "BatchProcessingHelp.html";
        public static string PBSettingsForm_HelpSource => "BatchProcessingSettingsHelp.html";

        // ---- Errors thrown by services -----------------------------------------------------

        public static string PB_DefaultBatchFileName => "Batch";
        public static string PB_ErrorProjectRequiredForScript =>
            "A project must be open to write the script file for an AutoCAD step.";
        public static string PB_ErrorProjectFolderUnavailableForScript =>
            "The project folder could not be determined, so the script file cannot be written.";
        public static string PB_ErrorPnPDrawingsNoRows => "The drawings table of the project database holds no rows.";
        public static string PB_ErrorPnPDrawingsMissingValues =>
            "The drawings table of the project database holds no drawings with the values needed to list them.";
        public static string PB_ErrorStartBatchFileProcessFailed => "The batch file process could not be started.";

        // ---- Command line ------------------------------------------------------------------

        public static string PB_CommandLineErrorUnrecognizedArgumentFormat =>
            "Unrecognized argument '{0}': switches must start with '/'.";
        public static string PB_CommandLineErrorInvalidArgument => "Invalid argument '{0}'.";
        public static string PB_CommandLineErrorDuplicateKeyProvided => "The switch /{0} was given more than once.";
        public static string PB_CommandLineErrorMissingPlatformValue =>
            "The switch /PLATFORM needs a value: NORMAL, ACC or VAULT.";
        public static string PB_CommandLineErrorInvalidPlatformValue =>
            "Invalid platform '{0}': use NORMAL, ACC or VAULT.";
        public static string PB_CommandLineErrorMissingCategoriesValue =>
            "The switch /CATEGORIES needs a comma-separated list of categories.";
        public static string PB_CommandLineErrorMissingDwgsValue =>
            "The switch /DWGS needs a comma-separated list of drawings.";
        public static string PB_CommandLineErrorMissingValueForKey => "The switch {0} needs a value.";
        public static string PB_CommandLineErrorUnknownArgument => "Unknown argument '{0}'.";
        public static string PB_CommandLineErrorEmptyValueInList => "The list given to {0} holds an empty value.";
        public static string PB_CommandLineMissingArgument => "The required argument {0} is missing.";
        public static string PB_CommandLineMissingArguments => "The required arguments {0} are missing.";
        public static string PB_CommandLineInvalidCategory =>
            "Invalid category '{0}': use PID, 3D, ORTHO or ISO.";
        public static string PB_CommandLineProjectFileNotFound => "The project file '{0}' was not found.";
        public static string PB_CommandLineDrawingNotInCategory =>
            "The drawing '{0}' does not belong to any of the given categories.";
        public static string PB_CommandLineCloudDownloadFailed =>
            "The {0} project '{1}' could not be downloaded, so the batch was not run.";

        // ---- Message boxes (sections of the additional information are separated by '|') --

        public static string Msg_PlantBatchHelp_MainInstruction => "Command-line usage";

        public static string Msg_PlantBatchHelp_Content0 => string.Join(NL, new[]
        {
            "Runs a batch configuration on a project without user interaction. Switches (a value may follow the switch or be given as /SWITCH=value):",
            "",
            "/PLATFORM <NORMAL, ACC or VAULT>   where the project is kept (required)",
            "/PROJECT <value>   for NORMAL the path of the project .xml file, for ACC or VAULT the project name (required)",
            "/CONFIG <name>   the batch configuration to run (required)",
            "/ACCHUB <name>   the ACC hub (required with ACC)",
            "/ACCPROJECT <name>   the ACC project (required with ACC)",
            "/VAULT <name>   the Vault (required with VAULT)",
            "/CATEGORIES <list>   comma-separated categories to use: PID, 3D, ORTHO, ISO",
            "/DWGS <list>   comma-separated drawings to process (needs /CATEGORIES); write \\, for a comma inside a name; [PROJECTPATH] and [PROJECTNAME] stand for the project folder and name",
            "/HIDDEN   runs without showing the window (implies /NOMESSAGES)",
            "/NOMESSAGES   shows no message boxes",
            "/CLOSE   closes the program after the batch has run",
            "/HELP   shows this help",
        });

        public static string Msg_PlantBatchHelp_Content1 => string.Join(NL, new[]
        {
            "Example:",
            "/PLATFORM NORMAL /PROJECT \"C:\\Projects\\Sample\\Project.xml\" /CONFIG \"Plot all\" /CATEGORIES PID,ISO /DWGS \"[PROJECTPATH]\\PID DWG\\P-001.dwg\" /CLOSE",
        });

        public static string Msg_CommandLineErrors_MainInstruction => "The command line holds errors";

        public static string Msg_BatchNameConflict_MainInstruction => "Batch configuration name already in use";
        public static string Msg_BatchNameConflict_Content0 =>
            "Another batch configuration already has this name. Enter a different name.";

        public static string Msg_BatchExecution_MainInstruction => "Batch execution";
        public static string Msg_NoDrawingSelected_Content0 =>
            "No drawing is selected. Select at least one drawing before executing the batch.";
        public static string Msg_BatchProcessingCompleted_Content0 => "Batch processing has completed.";
        public static string Msg_PreBatchExecution_Content0 =>
            "The script file has been written to {0}. Do you want to execute the batch now?";
        public static string Msg_BatchFileDeleteFailed_Content0 => "The batch file could not be deleted: {0}";
        public static string Msg_BatchExecutionSkipped_Content0 =>
            "The batch was not executed because the project, configuration or drawing selection is not ready.";

        public static string Msg_BatchExecutionFailed_MainInstruction => "Batch execution failed";
        public static string Msg_BatchExecutionFailed_Content0 => "The batch could not be executed: {0}";

        public static string Msg_BatchCreationFailed_MainInstruction => "Batch file creation failed";
        public static string Msg_BatchCreationFailed_Content0 => "The batch file could not be created: {0}";

        public static string Msg_DrawingLoadFailed_MainInstruction => "Drawings could not be loaded";
        public static string Msg_DrawingLoadFailed_Content0 => "The drawings of category {0} could not be loaded: {1}";

        public static string Msg_ExecutableNotAvailable_MainInstruction => "Executable not available";
        public static string Msg_ExecutableNotAvailable_Content0_Line0 =>
            "One or more executables of this batch configuration could not be found.";
        public static string Msg_ExecutableNotAvailable_Content0_Line2 => "Missing: {0}";
        public static string Msg_ExecutableNotAvailable_Content1 =>
            "Check the executable paths in the batch configuration, or install the missing programs.";

        public static string Msg_PB_DrawingCheckOut_MainInstruction => "Drawing check-out";
        public static string Msg_PB_SomeDrawingsCannotBeCheckedOut_Content0 =>
            "Some drawings could not be checked out and were left out of the batch; they are listed in the log file. {0}";
        public static string Msg_PB_NoDrawingsCanBeCheckedOut_Content0 =>
            "None of the selected drawings could be checked out, so the batch was not executed.";

        public static string Msg_DrawingsNotFound_MainInstruction => "Drawings not found";
        public static string Msg_DrawingsNotFound_Content0 =>
            "These drawings given on the command line are not in the project:{0}";

        public static string Msg_UnsavedData_MainInstruction => "Unsaved changes";
        public static string Msg_UnsavedData_Content0 => "There are unsaved changes. Do you want to save them?";

        public static string Msg_MissingDescription_MainInstruction => "Description missing";
        public static string Msg_MissingDescription_Content0 => "Enter a description for the batch step.";

        public static string Msg_ExistingDescription_MainInstruction => "Description already in use";
        public static string Msg_ExistingDescription_Content0 =>
            "A batch step with this description already exists. Enter a different description.";

        public static string Msg_MissingBatchConfigName_MainInstruction => "Batch configuration name missing";
        public static string Msg_MissingBatchConfigName_Content0 => "Enter a name for the batch configuration.";

        public static string Msg_DuplicateBatchConfigName_MainInstruction => "Batch configuration name already in use";
        public static string Msg_DuplicateBatchConfigName_Content0 =>
            "A batch configuration named '{0}' already exists. Enter a different name.";

        // ---- Images and icons (blank placeholders, made once) ------------------------------

        private static readonly Icon ApplicationIcon = BlankIcon(32);
        private static readonly Icon ConfigurationIcon = BlankIcon(32);

        public static Icon ApplicationIconPB => ApplicationIcon;
        public static Icon ApplicationIconPET => ConfigurationIcon;

        public static Bitmap Forma_16x16 { get; } = BlankBitmap(16);
        public static Bitmap Forma_16x16_Dark { get; } = BlankBitmap(16);
        public static Bitmap AutodeskCollaborationCloud_16x16 { get; } = BlankBitmap(16);
        public static Bitmap Vault { get; } = BlankBitmap(16);

        public static Bitmap PPM_Tree_FolderImage { get; } = BlankBitmap(16);
        public static Bitmap DrawingDataImage { get; } = BlankBitmap(16);
        public static Bitmap PPM_Tree_PIDCategoryImage { get; } = BlankBitmap(16);
        public static Bitmap PPM_Tree_P3DCategoryImage { get; } = BlankBitmap(16);
        public static Bitmap PPM_Tree_OrthoCategoryImage { get; } = BlankBitmap(16);
        public static Bitmap PPM_Tree_IsoCategoryImage { get; } = BlankBitmap(16);
        public static Bitmap PPM_Tree_PipeLine { get; } = BlankBitmap(16);
        public static Bitmap PPM_Tree_IsoStyleImage { get; } = BlankBitmap(16);
        public static Bitmap PPM_Tree_DrawingImage_Locked { get; } = BlankBitmap(16);

        public static Bitmap btnEdit { get; } = BlankBitmap(16);
        public static Bitmap btnCopy { get; } = BlankBitmap(16);
        public static Bitmap btnRename { get; } = BlankBitmap(16);

        public static Bitmap Project_Setup { get; } = BlankBitmap(16);
        public static Bitmap PlantProjectSetup { get; } = BlankBitmap(16);

        private static Bitmap BlankBitmap(int size) => new(size, size, PixelFormat.Format32bppArgb);

        /// <summary>
        /// A fully transparent square icon, built as an in-memory .ico file holding one 32-bit
        /// bitmap image (loaded the same way on every runtime).
        /// </summary>
        private static Icon BlankIcon(int size)
        {
            var maskStride = ((size + 31) / 32) * 4;
            var imageBytes = 40 + size * size * 4 + maskStride * size;
            using var stream = new MemoryStream();
            using (var w = new BinaryWriter(stream, System.Text.Encoding.ASCII, leaveOpen: true))
            {
                // Icon directory: reserved, type 1 (icon), one image.
                w.Write((short)0); w.Write((short)1); w.Write((short)1);
                // Directory entry: width, height, colours, reserved, planes, bit count, size, offset.
                w.Write((byte)size); w.Write((byte)size); w.Write((byte)0); w.Write((byte)0);
                w.Write((short)1); w.Write((short)32); w.Write(imageBytes); w.Write(6 + 16);
                // Bitmap header; the height counts the colour rows and the mask rows.
                w.Write(40); w.Write(size); w.Write(size * 2); w.Write((short)1); w.Write((short)32);
                w.Write(0); w.Write(size * size * 4 + maskStride * size); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
                w.Write(new byte[size * size * 4]);               // transparent colour pixels
                var mask = new byte[maskStride * size];
                for (var i = 0; i < mask.Length; i++) mask[i] = 0xFF;  // every pixel transparent
                w.Write(mask);
            }

            stream.Position = 0;
            return new Icon(stream);
        }
    }
}
