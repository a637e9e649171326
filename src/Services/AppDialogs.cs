/*
 * Wraps every message, question and file-picker dialog the batch tool shows, so callers make one
 * static call per situation instead of assembling text themselves. Each message method takes a
 * resource title as the instruction, builds a list of content segments (plain resource text, or
 * resource formats filled with CurrentCulture and caller values), joins the segments with a pipe,
 * and hands that string to GenericDialog as additionalInformation together with a fixed message
 * code. No two methods share a code, so a code identifies the call site. Most calls pass a null
 * owner; only the two check-out messages forward a caller window. The two file pickers return the
 * chosen path, or null when the dialog is not confirmed with OK.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using FenroNor.PlantToolResources.Resources;
using FenroNor.PlantToolsCommon;
using FenroNor.PlantToolsCommon.Cloud;

namespace PlantBatch.Services;

public static class AppDialogs
{
	/// <summary>
	/// Opens a single-selection picker that only accepts an existing file, prefilled with the
	/// resource default name; returns null on Cancel despite the non-nullable return type, so
	/// callers must check before using the path.
	/// </summary>
	public static string ShowProjectFileDialog(IWin32Window owner)
	{
		using OpenFileDialog dialog = new()
		{
			Filter = PlantToolsResources.ProjectFileDialogFilter,
			FileName = PlantToolsResources.ProjectFileDialogFileName,
			CheckFileExists = true,
			Multiselect = false
		};

		return dialog.ShowDialog(owner) == DialogResult.OK ? dialog.FileName : null;
	}

	public static string ShowExecutableFileDialog(IWin32Window owner, string currentExecutable)
	{
		using OpenFileDialog dialog = new()
		{
			Filter = PlantToolsResources.PB_ExecutableFileDialogFilter,
			Title = PlantToolsResources.PB_ExecutableFileDialogTitle
		};
		// Only a non-blank current path prefills the picker; for a bare name such as acad.exe the
		// directory part comes back empty, so only the file name is preset.
		if (!string.IsNullOrWhiteSpace(currentExecutable))
		{
			dialog.InitialDirectory = Path.GetDirectoryName(currentExecutable);
			dialog.FileName = Path.GetFileName(currentExecutable);
		}

		return dialog.ShowDialog(owner) == DialogResult.OK ? dialog.FileName : null;
	}

	/// <summary>
	/// Delegates to the shared Dialogs helper so this tool's wording and behaviour match the other
	/// tools.
	/// </summary>
	public static void ShowAutoCADNotInstalledDialog()
	{
		Dialogs.ShowAutoCADNotInstalledDialog();
	}

	/// <summary>
	/// The exception and the resource error caption are passed as they are; nothing is formatted
	/// here.
	/// </summary>
	public static void ShowError(Exception ex)
	{
		string caption = PlantToolsResources.ErrorText;

		GenericDialog.ShowError(ex, caption);
	}

	public static void ShowHelpDialog()
	{
		string titleString =
			PlantToolsResources.Msg_PlantBatchHelp_MainInstruction;

		// The two help paragraphs stay separate segments, so the combined string holds exactly one
		// pipe between them.
		List<string> contentStrings =
		[
			PlantToolsResources.Msg_PlantBatchHelp_Content0,
			PlantToolsResources.Msg_PlantBatchHelp_Content1,
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowInfo(
			messageCode: 1349, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	public static void ShowCommandLineErrorDialog(List<string> parseErrors)
	{
		string titleString =
			PlantToolsResources.Msg_CommandLineErrors_MainInstruction;

		// All parse errors become one segment with a line break between entries, e.g. two errors
		// give "err1", newline, "err2" and no pipe is added by this method.
		List<string> contentStrings =
		[
			string.Join(Environment.NewLine, parseErrors)
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowInfo(
			messageCode: 1350, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	public static void ShowBatchNameConflictInfo()
	{
		string titleString =
			PlantToolsResources.Msg_BatchNameConflict_MainInstruction;

		List<string> contentStrings =
		[
			PlantToolsResources.Msg_BatchNameConflict_Content0
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowInfo(
			messageCode: 1348, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	public static void ShowNoDrawingSelectedWarning()
	{
		string titleString =
			PlantToolsResources.Msg_BatchExecution_MainInstruction;

		List<string> contentStrings =
		[
			PlantToolsResources.Msg_NoDrawingSelected_Content0
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowWarning(
			messageCode: 1340, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	public static void ShowBatchProcessingCompletedInfo()
	{
		string titleString =
			PlantToolsResources.Msg_BatchExecution_MainInstruction;

		List<string> contentStrings =
		[
			PlantToolsResources.Msg_BatchProcessingCompleted_Content0
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowInfo(
			messageCode: 1345, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	/// <summary>
	/// Returns the yes/no answer unchanged; the caller decides whether to run the script whose path
	/// is shown in the message.
	/// </summary>
	public static DialogResult ShowPreBatchExecutionQuestion(string scriptFilePath)
	{
		string titleString =
			PlantToolsResources.Msg_BatchExecution_MainInstruction;

		List<string> contentStrings =
		[
			string.Format(
				provider: CultureInfo.CurrentCulture,
				format: PlantToolsResources.Msg_PreBatchExecution_Content0,
				scriptFilePath),
		];

		string combinedString = string.Join("|", contentStrings);

		DialogResult result = GenericDialog.ShowYNQuestion(
			messageCode: 1391, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);

		return result;
	}

	/// <summary>
	/// A null batch file name still adds an empty second segment, so the combined string ends with
	/// a trailing pipe, e.g. "Failed: disk full|".
	/// </summary>
	public static void ShowBatchExecutionFailedInfo(Exception ex, string? batchFileName)
	{
		string titleString =
			PlantToolsResources.Msg_BatchExecutionFailed_MainInstruction;

		string content0 =
			string.Format(
				provider: CultureInfo.CurrentCulture,
				format: PlantToolsResources.Msg_BatchExecutionFailed_Content0,
				ex.Message);

		List<string> contentStrings =
		[
			content0,
			batchFileName ?? string.Empty
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowInfo(
			messageCode: 1346, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	/// <summary>
	/// Only the exception message is shown, not its type or stack trace.
	/// </summary>
	public static void ShowBatchCreationFailedInfo(Exception ex)
	{
		string titleString =
			PlantToolsResources.Msg_BatchCreationFailed_MainInstruction;

		List<string> contentStrings =
		[
			string.Format(
				provider: CultureInfo.CurrentCulture,
				format: PlantToolsResources.Msg_BatchCreationFailed_Content0,
				ex.Message)
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowInfo(
			messageCode: 1347, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	/// <summary>
	/// A warning rather than an info message, with the general batch-execution title, since only
	/// deleting the batch file failed.
	/// </summary>
	public static void ShowBatchFileDeleteFailedWarning(Exception ex)
	{
		string titleString =
			PlantToolsResources.Msg_BatchExecution_MainInstruction;

		List<string> contentStrings =
		[
			string.Format(
				provider: CultureInfo.CurrentCulture,
				format: PlantToolsResources.Msg_BatchFileDeleteFailed_Content0,
				ex.Message)
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowWarning(
			messageCode: 1342, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	/// <summary>
	/// The category title fills the first placeholder of the format and the exception message the
	/// second, so their order must match the resource text.
	/// </summary>
	public static void ShowDrawingLoadFailedWarning(string categoryTitle, Exception ex)
	{
		string titleString =
			PlantToolsResources.Msg_DrawingLoadFailed_MainInstruction;

		List<string> contentStrings =
		[
			string.Format(
				provider: CultureInfo.CurrentCulture,
				format: PlantToolsResources.Msg_DrawingLoadFailed_Content0,
				categoryTitle,
				ex.Message)
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowWarning(
			messageCode: 1343, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	/// <summary>
	/// Missing names are comma-joined, e.g. ["acad.exe", "tool.exe"] gives "acad.exe, tool.exe"; an
	/// empty list leaves an empty placeholder.
	/// </summary>
	public static void ShowExecutableNotAvailableWarning(List<string> missingExecutables)
	{
		string titleString =
			PlantToolsResources.Msg_ExecutableNotAvailable_MainInstruction;

		// The lone space forms a blank middle line once the three parts are joined with line
		// breaks, spacing the intro from the list.
		List<string> contentSegment =
		[
			PlantToolsResources.Msg_ExecutableNotAvailable_Content0_Line0,
			" ",
			string.Format(
				provider: CultureInfo.CurrentCulture,
				format: PlantToolsResources.Msg_ExecutableNotAvailable_Content0_Line2,
				string.Join(", ", missingExecutables))
		];

		string content0 = string.Join(Environment.NewLine, contentSegment);

		// The composed first block and a separate hint become two pipe-separated segments.
		List<string> contentStrings =
		[
			content0,
			PlantToolsResources.Msg_ExecutableNotAvailable_Content1
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowWarning(
			messageCode: 1381, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	/// <summary>
	/// Platform fills the first format placeholder and the project name the second.
	/// </summary>
	public static void ShowCloudProjectDownloadFailedWarning(string platform, string projectName)
	{
		string titleString =
			PlantToolsResources.Msg_BatchExecution_MainInstruction;

		List<string> contentStrings =
		[
			string.Format(
				provider: CultureInfo.CurrentCulture,
				format: PlantToolsResources.PB_CommandLineCloudDownloadFailed,
				platform,
				projectName)
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowWarning(
			messageCode: 1423, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	public static void ShowBatchExecutionSkippedWarning()
	{
		string titleString = PlantToolsResources.Msg_BatchExecution_MainInstruction;

		List<string> contentStrings =
		[
			PlantToolsResources.Msg_BatchExecutionSkipped_Content0
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowWarning(
			messageCode: 1341, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	/// <summary>
	/// Unlike most methods here, this one forwards the caller's owner window and uses
	/// ShowMessageBox instead of ShowInfo.
	/// </summary>
	public static void ShowSomeDrawingsCannotBeCheckedOutInfo(IWin32Window? owner, string logFilePath = null)
	{
		string titleString =
			PlantToolsResources.Msg_PB_DrawingCheckOut_MainInstruction;

		// A non-blank log path becomes href markup labelled with the file name only, e.g.
		// C:\logs\run.log gives "<href=C:\logs\run.log>run.log</href>"; a null or blank path
		// leaves the placeholder empty.
		string logLink =
			string.IsNullOrWhiteSpace(logFilePath)
				? string.Empty
				: $"<href={logFilePath}>{Path.GetFileName(logFilePath)}</href>";

		string content0 =
			string.Format(
				provider: CultureInfo.CurrentCulture,
				format: PlantToolsResources.Msg_PB_SomeDrawingsCannotBeCheckedOut_Content0,
				logLink);

		List<string> contentStrings =
		[
			content0
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowMessageBox(
			messageCode: 1394, owner: owner,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	/// <summary>
	/// Shares its title with the partial check-out message but has no log link and a different
	/// code.
	/// </summary>
	public static void ShowNoDrawingsCanBeCheckedOutInfo(IWin32Window? owner)
	{
		string titleString =
			PlantToolsResources.Msg_PB_DrawingCheckOut_MainInstruction;

		List<string> contentStrings =
		[
			PlantToolsResources.Msg_PB_NoDrawingsCanBeCheckedOut_Content0
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowMessageBox(
			messageCode: 1395, owner: owner,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	public static void ShowDrawingsNotFoundWarning(IEnumerable<string> missingTargets)
	{
		// Entries are separated by a blank line; an empty sequence yields an empty string.
		string missingTargetsText =
			string.Join(Environment.NewLine + Environment.NewLine, missingTargets);
		string titleString =
			PlantToolsResources.Msg_DrawingsNotFound_MainInstruction;

		// A newline is prepended so the list starts on its own line beneath the resource sentence.
		List<string> contentStrings =
		[
			string.Format(
				provider: CultureInfo.CurrentCulture,
				format: PlantToolsResources.Msg_DrawingsNotFound_Content0,
				Environment.NewLine + missingTargetsText)
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowWarning(
			messageCode: 1344, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	/// <summary>
	/// Same texts as ShowUnsavedDataYNCQuestion but with code 1355 and only Yes and No, so callers
	/// cannot cancel.
	/// </summary>
	public static DialogResult ShowUnsavedDataYNQuestion()
	{
		string titleString =
			PlantToolsResources.Msg_UnsavedData_MainInstruction;

		List<string> contentStrings =
		[
			PlantToolsResources.Msg_UnsavedData_Content0
		];

		string combinedString = string.Join("|", contentStrings);

		DialogResult result = GenericDialog.ShowYNQuestion(
			messageCode: 1355, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);

		return result;
	}

	public static void ShowMissingDescriptionInfo()
	{
		string titleString =
			PlantToolsResources.Msg_MissingDescription_MainInstruction;

		List<string> contentStrings =
		[
			PlantToolsResources.Msg_MissingDescription_Content0
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowInfo(
			messageCode: 1351, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	/// <summary>
	/// This method and the two that follow show identical title and content and differ only in
	/// message code (1352, 1353, 1354), which keeps the add, update-empty and update-conflict cases
	/// apart.
	/// </summary>
	public static void ShowExistingDescriptionInfoForAdd()
	{
		string titleString =
			PlantToolsResources.Msg_ExistingDescription_MainInstruction;

		List<string> contentStrings =
		[
			PlantToolsResources.Msg_ExistingDescription_Content0
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowInfo(
			messageCode: 1352, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	public static void ShowExistingDescriptionInfoForUpdateEmpty()
	{
		string titleString =
			PlantToolsResources.Msg_ExistingDescription_MainInstruction;

		List<string> contentStrings =
		[
			PlantToolsResources.Msg_ExistingDescription_Content0
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowInfo(
			messageCode: 1353, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	public static void ShowExistingDescriptionInfoForUpdateConflict()
	{
		string titleString =
			PlantToolsResources.Msg_ExistingDescription_MainInstruction;

		List<string> contentStrings =
		[
			PlantToolsResources.Msg_ExistingDescription_Content0
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowInfo(
			messageCode: 1354, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	public static void ShowMissingBatchConfigNameInfo()
	{
		string titleString =
			PlantToolsResources.Msg_MissingBatchConfigName_MainInstruction;

		List<string> contentStrings =
		[
			PlantToolsResources.Msg_MissingBatchConfigName_Content0
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowInfo(
			messageCode: 1357, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	/// <summary>
	/// The conflicting name is inserted into the message so the user sees which entry clashes.
	/// </summary>
	public static void ShowDuplicateBatchConfigNameInfo(string name)
	{
		string titleString =
			PlantToolsResources.Msg_DuplicateBatchConfigName_MainInstruction;

		List<string> contentStrings =
		[
			string.Format(
				provider: CultureInfo.CurrentCulture,
				format: PlantToolsResources.Msg_DuplicateBatchConfigName_Content0,
				name)
		];

		string combinedString = string.Join("|", contentStrings);

		GenericDialog.ShowInfo(
			messageCode: 1358, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);
	}

	/// <summary>
	/// Adds a Cancel choice to the unsaved-data question; callers must handle DialogResult.Cancel
	/// as well as Yes and No.
	/// </summary>
	public static DialogResult ShowUnsavedDataYNCQuestion()
	{
		string titleString =
			PlantToolsResources.Msg_UnsavedData_MainInstruction;

		List<string> contentStrings =
		[
			PlantToolsResources.Msg_UnsavedData_Content0
		];

		string combinedString = string.Join("|", contentStrings);

		DialogResult result = GenericDialog.ShowYNCQuestion(
			messageCode: 1356, owner: null,
			instruction: titleString,
			additionalInformation: combinedString);

		return result;
	}
}
