/*
 * Shows the stored AutoCAD version, the completion-dialog flag and the download scope in a dialog,
 * and writes the chosen values back when OK is clicked. The constructor builds the controls, swaps
 * their captions for resource strings, then checks the radios and the box from PlantBatchSettings
 * and BatchConfigurationStorage. Each radio set shares one RadioGroupIndex, so at most one per set
 * is checked, and the getters turn the checked radio back into an enum value. F1 and the title-bar
 * help button both open the same help source.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using FenroNor.PlantToolResources.Resources;
using FenroNor.PlantToolsCommon;
using FenroNor.PlantToolsCommon.Cloud;
using FenroNor.PlantToolsCommon.HelpViewer;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using PlantBatch.Services;

namespace PlantBatch;

public partial class SettingsForm : XtraFormWithHelpButton
{
	#region Constructor

	public SettingsForm()
	{
		InitializeComponent();
		// Runs after InitializeComponent, so the resource strings replace the captions the
		// designer set.
		Localize();
		LoadSettings();
		HelpRequested += OnSettingsForm_HelpRequested;
		HelpButtonClicked += OnSettingsForm_HelpButtonClicked;
	}

	#endregion

	#region Methods

	private void Localize()
	{
		Text = PlantToolsResources.SettingsText;

		_grpAutoCADVersion.Text = PlantToolsResources.AutoCADVersion;
		_v2027RadioBtn.Properties.Caption = PlantToolsResources.V2027;
		_v2022RadioBtn.Properties.Caption = PlantToolsResources.V2022;
		_v2023RadioBtn.Properties.Caption = PlantToolsResources.V2023;
		_v2024RadioBtn.Properties.Caption = PlantToolsResources.V2024;
		_v2025RadioBtn.Properties.Caption = PlantToolsResources.V2025;
		_v2026RadioBtn.Properties.Caption = PlantToolsResources.V2026;

		_grpOptions.Text = PlantToolsResources.PB_Options;
		_chkNoCompletionDialog.Properties.Caption = PlantToolsResources.PB_NoCompletionDialog;

		_grpDownloadOptions.Text = PlantToolsResources.PB_DownloadOptions;
		_rbDlNone.Properties.Caption = PlantToolsResources.PB_DownloadNone;
		_rbDlZip.Properties.Caption = PlantToolsResources.PB_DownloadZip;
		_rbDlAllPt.Properties.Caption = PlantToolsResources.PB_DownloadAllPt;
		_rbDlAll.Properties.Caption = PlantToolsResources.PB_DownloadAll;

		_btnOK.Text = PlantToolsResources.OK;
		_btnCancel.Text = PlantToolsResources.Cancel;
	}

	private void LoadSettings()
	{
		var autoCADVersion = PlantBatchSettings.AutoCADVersion;
		// Each radio is checked only if it equals the stored value; a value matching none of the
		// six leaves every version radio unchecked.
		_v2027RadioBtn.Checked = autoCADVersion == AutoCADVersion.v2027;
		_v2022RadioBtn.Checked = autoCADVersion == AutoCADVersion.v2022;
		_v2023RadioBtn.Checked = autoCADVersion == AutoCADVersion.v2023;
		_v2024RadioBtn.Checked = autoCADVersion == AutoCADVersion.v2024;
		_v2025RadioBtn.Checked = autoCADVersion == AutoCADVersion.v2025;
		_v2026RadioBtn.Checked = autoCADVersion == AutoCADVersion.v2026;

		_chkNoCompletionDialog.Checked = BatchConfigurationStorage.NoCompletionDialog;

		var scope = PlantBatchSettings.DownloadScope;
		_rbDlNone.Checked = scope == PtDownloadScope.None;
		_rbDlZip.Checked = scope == PtDownloadScope.ZipOnly;
		_rbDlAllPt.Checked = scope == PtDownloadScope.ZipAndDirectPt;
		_rbDlAll.Checked = scope == PtDownloadScope.All;
	}

	/// <summary>
	/// Tests the radios in order and returns None when no radio in the set is checked.
	/// </summary>
	private PtDownloadScope GetSelectedDownloadScope()
	{
		if (_rbDlZip.Checked)
		{
			return PtDownloadScope.ZipOnly;
		}
		if (_rbDlAllPt.Checked)
		{
			return PtDownloadScope.ZipAndDirectPt;
		}
		if (_rbDlAll.Checked)
		{
			return PtDownloadScope.All;
		}
		return PtDownloadScope.None;
	}

	private AutoCADVersion GetSelectedAutoCADVersion()
	{
		// 2026 is tested first and is also the fallback, so an empty selection saves v2026.
		if (_v2026RadioBtn.Checked) return AutoCADVersion.v2026;
		if (_v2025RadioBtn.Checked) return AutoCADVersion.v2025;
		if (_v2024RadioBtn.Checked) return AutoCADVersion.v2024;
		if (_v2023RadioBtn.Checked) return AutoCADVersion.v2023;
		if (_v2022RadioBtn.Checked) return AutoCADVersion.v2022;
		if (_v2027RadioBtn.Checked) return AutoCADVersion.v2027;
		return AutoCADVersion.v2026;
	}

	#endregion

	#region Event Handlers

	/// <summary>
	/// Runs before the dialog closes with OK, because the button's DialogResult is OK.
	/// </summary>
	private void OnOKButton_Click(object? sender, EventArgs e)
	{
		PlantBatchSettings.AutoCADVersion = GetSelectedAutoCADVersion();
		PlantBatchSettings.DownloadScope = GetSelectedDownloadScope();
		PlantBatchSettings.Save();

		// The configuration store is only touched when the flag changed. Its configurations are
		// loaded first and passed back to SaveConfigurations along with the new flag.
		if (BatchConfigurationStorage.NoCompletionDialog != _chkNoCompletionDialog.Checked)
		{
			var configs = BatchConfigurationStorage.LoadConfigurations();
			BatchConfigurationStorage.NoCompletionDialog = _chkNoCompletionDialog.Checked;
			BatchConfigurationStorage.SaveConfigurations(configs);
		}
	}

	private void OnSettingsForm_HelpRequested(object? sender, HelpEventArgs hlpevent)
	{
		ShowHelp();
	}

	private void OnSettingsForm_HelpButtonClicked(object? sender, CancelEventArgs e)
	{
		// Help is shown here, so the form does not go on into context-help mode.
		e.Cancel = true;
		ShowHelp();
	}

	private void ShowHelp()
	{
		var helpPath = PlantToolsResources.PBSettingsForm_HelpSource;
		try
		{
			// If the help viewer throws, the path is opened through the shell instead. A second
			// failure is swallowed, so no exception leaves the help handlers.
			HelpViewer.ShowHelp(helpPath);
		}
		catch (Exception)
		{
			try
			{
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(helpPath) { UseShellExecute = true });
			}
			catch (Exception)
			{
				// Ignore help errors
			}
		}
	}

	#endregion
}
