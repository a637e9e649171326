using DevExpress.LookAndFeel;

namespace PlantBatch;

partial class SettingsForm
{
    private System.ComponentModel.IContainer components = null;

    private DevExpress.XtraEditors.GroupControl _grpAutoCADVersion;
    private System.Windows.Forms.TableLayoutPanel _tlpAutoCADVersion;
    private DevExpress.XtraEditors.CheckEdit _v2027RadioBtn;
    private DevExpress.XtraEditors.CheckEdit _v2022RadioBtn;
    private DevExpress.XtraEditors.CheckEdit _v2023RadioBtn;
    private DevExpress.XtraEditors.CheckEdit _v2024RadioBtn;
    private DevExpress.XtraEditors.CheckEdit _v2025RadioBtn;
    private DevExpress.XtraEditors.CheckEdit _v2026RadioBtn;

    private DevExpress.XtraEditors.GroupControl _grpOptions;
    private DevExpress.XtraEditors.CheckEdit _chkNoCompletionDialog;

    private DevExpress.XtraEditors.GroupControl _grpDownloadOptions;
    private System.Windows.Forms.TableLayoutPanel _tlpDownloadOptions;
    private DevExpress.XtraEditors.CheckEdit _rbDlNone;
    private DevExpress.XtraEditors.CheckEdit _rbDlZip;
    private DevExpress.XtraEditors.CheckEdit _rbDlAllPt;
    private DevExpress.XtraEditors.CheckEdit _rbDlAll;

    private System.Windows.Forms.TableLayoutPanel _tlpRoot;
    private System.Windows.Forms.FlowLayoutPanel _panelButtons;
    private DevExpress.XtraEditors.SimpleButton _btnOK;
    private DevExpress.XtraEditors.SimpleButton _btnCancel;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this._grpAutoCADVersion = new DevExpress.XtraEditors.GroupControl();
        this._tlpAutoCADVersion = new System.Windows.Forms.TableLayoutPanel();
        this._v2027RadioBtn = new DevExpress.XtraEditors.CheckEdit();
        this._v2022RadioBtn = new DevExpress.XtraEditors.CheckEdit();
        this._v2023RadioBtn = new DevExpress.XtraEditors.CheckEdit();
        this._v2024RadioBtn = new DevExpress.XtraEditors.CheckEdit();
        this._v2025RadioBtn = new DevExpress.XtraEditors.CheckEdit();
        this._v2026RadioBtn = new DevExpress.XtraEditors.CheckEdit();
        this._grpOptions = new DevExpress.XtraEditors.GroupControl();
        this._chkNoCompletionDialog = new DevExpress.XtraEditors.CheckEdit();
        this._grpDownloadOptions = new DevExpress.XtraEditors.GroupControl();
        this._tlpDownloadOptions = new System.Windows.Forms.TableLayoutPanel();
        this._rbDlNone = new DevExpress.XtraEditors.CheckEdit();
        this._rbDlZip = new DevExpress.XtraEditors.CheckEdit();
        this._rbDlAllPt = new DevExpress.XtraEditors.CheckEdit();
        this._rbDlAll = new DevExpress.XtraEditors.CheckEdit();
        this._tlpRoot = new System.Windows.Forms.TableLayoutPanel();
        this._panelButtons = new System.Windows.Forms.FlowLayoutPanel();
        this._btnOK = new DevExpress.XtraEditors.SimpleButton();
        this._btnCancel = new DevExpress.XtraEditors.SimpleButton();
        ((System.ComponentModel.ISupportInitialize)(this._grpAutoCADVersion)).BeginInit();
        this._grpAutoCADVersion.SuspendLayout();
        this._tlpAutoCADVersion.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this._v2027RadioBtn.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this._v2022RadioBtn.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this._v2023RadioBtn.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this._v2024RadioBtn.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this._v2025RadioBtn.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this._v2026RadioBtn.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this._grpOptions)).BeginInit();
        this._grpOptions.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this._chkNoCompletionDialog.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this._grpDownloadOptions)).BeginInit();
        this._grpDownloadOptions.SuspendLayout();
        this._tlpDownloadOptions.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this._rbDlNone.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this._rbDlZip.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this._rbDlAllPt.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this._rbDlAll.Properties)).BeginInit();
        this._tlpRoot.SuspendLayout();
        this._panelButtons.SuspendLayout();
        this.SuspendLayout();

        // AutoCADVersion group
        this._grpAutoCADVersion.Controls.Add(this._tlpAutoCADVersion);
        this._grpAutoCADVersion.Dock = System.Windows.Forms.DockStyle.Fill;
        this._grpAutoCADVersion.Margin = new System.Windows.Forms.Padding(0, 0, 0, 5);
        this._grpAutoCADVersion.Name = "_grpAutoCADVersion";
        this._grpAutoCADVersion.Padding = new System.Windows.Forms.Padding(10);
        this._grpAutoCADVersion.TabIndex = 0;
        this._grpAutoCADVersion.Text = "AutoCAD Version";

        // AutoCADVersion table layout
        this._tlpAutoCADVersion.ColumnCount = 7;
        this._tlpAutoCADVersion.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this._tlpAutoCADVersion.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this._tlpAutoCADVersion.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this._tlpAutoCADVersion.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this._tlpAutoCADVersion.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this._tlpAutoCADVersion.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this._tlpAutoCADVersion.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this._tlpAutoCADVersion.Controls.Add(this._v2022RadioBtn, 0, 0);
        this._tlpAutoCADVersion.Controls.Add(this._v2023RadioBtn, 1, 0);
        this._tlpAutoCADVersion.Controls.Add(this._v2024RadioBtn, 2, 0);
        this._tlpAutoCADVersion.Controls.Add(this._v2025RadioBtn, 3, 0);
        this._tlpAutoCADVersion.Controls.Add(this._v2026RadioBtn, 4, 0);
        this._tlpAutoCADVersion.Controls.Add(this._v2027RadioBtn, 5, 0);
        this._tlpAutoCADVersion.Dock = System.Windows.Forms.DockStyle.Fill;
        this._tlpAutoCADVersion.Location = new System.Drawing.Point(12, 44);
        this._tlpAutoCADVersion.Margin = new System.Windows.Forms.Padding(4);
        this._tlpAutoCADVersion.Name = "_tlpAutoCADVersion";
        this._tlpAutoCADVersion.RowCount = 1;
        this._tlpAutoCADVersion.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this._tlpAutoCADVersion.Size = new System.Drawing.Size(552, 44);
        this._tlpAutoCADVersion.TabIndex = 0;

        // V2027 radio
        this._v2027RadioBtn.Location = new System.Drawing.Point(444, 4);
        this._v2027RadioBtn.Margin = new System.Windows.Forms.Padding(4);
        this._v2027RadioBtn.Name = "_v2027RadioBtn";
        this._v2027RadioBtn.Properties.Caption = "2027";
        this._v2027RadioBtn.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
        this._v2027RadioBtn.Properties.RadioGroupIndex = 1;
        this._v2027RadioBtn.Size = new System.Drawing.Size(80, 27);
        this._v2027RadioBtn.TabIndex = 5;
        this._v2027RadioBtn.TabStop = false;

        // V2022 radio
        this._v2022RadioBtn.Location = new System.Drawing.Point(4, 4);
        this._v2022RadioBtn.Margin = new System.Windows.Forms.Padding(4);
        this._v2022RadioBtn.Name = "_v2022RadioBtn";
        this._v2022RadioBtn.Properties.Caption = "2022";
        this._v2022RadioBtn.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
        this._v2022RadioBtn.Properties.RadioGroupIndex = 1;
        this._v2022RadioBtn.Size = new System.Drawing.Size(80, 27);
        this._v2022RadioBtn.TabIndex = 0;
        this._v2022RadioBtn.TabStop = false;

        // V2023 radio
        this._v2023RadioBtn.Location = new System.Drawing.Point(92, 4);
        this._v2023RadioBtn.Margin = new System.Windows.Forms.Padding(4);
        this._v2023RadioBtn.Name = "_v2023RadioBtn";
        this._v2023RadioBtn.Properties.Caption = "2023";
        this._v2023RadioBtn.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
        this._v2023RadioBtn.Properties.RadioGroupIndex = 1;
        this._v2023RadioBtn.Size = new System.Drawing.Size(80, 27);
        this._v2023RadioBtn.TabIndex = 1;
        this._v2023RadioBtn.TabStop = false;

        // V2024 radio
        this._v2024RadioBtn.Location = new System.Drawing.Point(180, 4);
        this._v2024RadioBtn.Margin = new System.Windows.Forms.Padding(4);
        this._v2024RadioBtn.Name = "_v2024RadioBtn";
        this._v2024RadioBtn.Properties.Caption = "2024";
        this._v2024RadioBtn.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
        this._v2024RadioBtn.Properties.RadioGroupIndex = 1;
        this._v2024RadioBtn.Size = new System.Drawing.Size(80, 27);
        this._v2024RadioBtn.TabIndex = 2;
        this._v2024RadioBtn.TabStop = false;

        // V2025 radio
        this._v2025RadioBtn.Location = new System.Drawing.Point(268, 4);
        this._v2025RadioBtn.Margin = new System.Windows.Forms.Padding(4);
        this._v2025RadioBtn.Name = "_v2025RadioBtn";
        this._v2025RadioBtn.Properties.Caption = "2025";
        this._v2025RadioBtn.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
        this._v2025RadioBtn.Properties.RadioGroupIndex = 1;
        this._v2025RadioBtn.Size = new System.Drawing.Size(80, 27);
        this._v2025RadioBtn.TabIndex = 3;
        this._v2025RadioBtn.TabStop = false;

        // V2026 radio
        this._v2026RadioBtn.Location = new System.Drawing.Point(356, 4);
        this._v2026RadioBtn.Margin = new System.Windows.Forms.Padding(4);
        this._v2026RadioBtn.Name = "_v2026RadioBtn";
        this._v2026RadioBtn.Properties.Caption = "2026";
        this._v2026RadioBtn.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
        this._v2026RadioBtn.Properties.RadioGroupIndex = 1;
        this._v2026RadioBtn.Size = new System.Drawing.Size(80, 27);
        this._v2026RadioBtn.TabIndex = 4;
        this._v2026RadioBtn.TabStop = false;

        // Options group
        this._grpOptions.Controls.Add(this._chkNoCompletionDialog);
        this._grpOptions.Dock = System.Windows.Forms.DockStyle.Fill;
        this._grpOptions.Margin = new System.Windows.Forms.Padding(0, 0, 0, 5);
        this._grpOptions.Name = "_grpOptions";
        this._grpOptions.Padding = new System.Windows.Forms.Padding(10);
        this._grpOptions.TabIndex = 1;
        this._grpOptions.Text = "Options";

        this._chkNoCompletionDialog.Location = new System.Drawing.Point(14, 30);
        this._chkNoCompletionDialog.Margin = new System.Windows.Forms.Padding(4);
        this._chkNoCompletionDialog.Name = "_chkNoCompletionDialog";
        this._chkNoCompletionDialog.Properties.Caption = "Do not show Batch Completion dialog";
        this._chkNoCompletionDialog.Size = new System.Drawing.Size(400, 27);
        this._chkNoCompletionDialog.TabIndex = 0;

        // Download options group
        this._grpDownloadOptions.Controls.Add(this._tlpDownloadOptions);
        this._grpDownloadOptions.Dock = System.Windows.Forms.DockStyle.Fill;
        this._grpDownloadOptions.Margin = new System.Windows.Forms.Padding(0, 0, 0, 5);
        this._grpDownloadOptions.Name = "_grpDownloadOptions";
        this._grpDownloadOptions.Padding = new System.Windows.Forms.Padding(10);
        this._grpDownloadOptions.TabIndex = 2;
        this._grpDownloadOptions.Text = "Download Options";

        // DownloadOptions table layout
        this._tlpDownloadOptions.ColumnCount = 1;
        this._tlpDownloadOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this._tlpDownloadOptions.Controls.Add(this._rbDlNone, 0, 0);
        this._tlpDownloadOptions.Controls.Add(this._rbDlZip, 0, 1);
        this._tlpDownloadOptions.Controls.Add(this._rbDlAllPt, 0, 2);
        this._tlpDownloadOptions.Controls.Add(this._rbDlAll, 0, 3);
        this._tlpDownloadOptions.Dock = System.Windows.Forms.DockStyle.Fill;
        this._tlpDownloadOptions.Margin = new System.Windows.Forms.Padding(4);
        this._tlpDownloadOptions.Name = "_tlpDownloadOptions";
        this._tlpDownloadOptions.RowCount = 4;
        this._tlpDownloadOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
        this._tlpDownloadOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
        this._tlpDownloadOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
        this._tlpDownloadOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
        this._tlpDownloadOptions.TabIndex = 0;

        // DownloadNone radio
        this._rbDlNone.Dock = System.Windows.Forms.DockStyle.Fill;
        this._rbDlNone.Margin = new System.Windows.Forms.Padding(4);
        this._rbDlNone.Name = "_rbDlNone";
        this._rbDlNone.Properties.Caption = "No Related Files";
        this._rbDlNone.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
        this._rbDlNone.Properties.RadioGroupIndex = 2;
        this._rbDlNone.TabIndex = 0;
        this._rbDlNone.TabStop = false;

        // DownloadZip radio
        this._rbDlZip.Dock = System.Windows.Forms.DockStyle.Fill;
        this._rbDlZip.Margin = new System.Windows.Forms.Padding(4);
        this._rbDlZip.Name = "_rbDlZip";
        this._rbDlZip.Properties.Caption = "Only PlantTools.zip";
        this._rbDlZip.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
        this._rbDlZip.Properties.RadioGroupIndex = 2;
        this._rbDlZip.TabIndex = 1;
        this._rbDlZip.TabStop = false;

        // DownloadAllPt radio
        this._rbDlAllPt.Dock = System.Windows.Forms.DockStyle.Fill;
        this._rbDlAllPt.Margin = new System.Windows.Forms.Padding(4);
        this._rbDlAllPt.Name = "_rbDlAllPt";
        this._rbDlAllPt.Properties.Caption = "PlantTools.zip + other PlantTools Related Files";
        this._rbDlAllPt.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
        this._rbDlAllPt.Properties.RadioGroupIndex = 2;
        this._rbDlAllPt.TabIndex = 2;
        this._rbDlAllPt.TabStop = false;

        // DownloadAll radio
        this._rbDlAll.Dock = System.Windows.Forms.DockStyle.Fill;
        this._rbDlAll.Margin = new System.Windows.Forms.Padding(4);
        this._rbDlAll.Name = "_rbDlAll";
        this._rbDlAll.Properties.Caption = "All Files referenced under Related Files";
        this._rbDlAll.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
        this._rbDlAll.Properties.RadioGroupIndex = 2;
        this._rbDlAll.TabIndex = 3;
        this._rbDlAll.TabStop = false;

        // Root table layout
        this._tlpRoot.ColumnCount = 1;
        this._tlpRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this._tlpRoot.Controls.Add(this._grpAutoCADVersion, 0, 0);
        this._tlpRoot.Controls.Add(this._grpOptions, 0, 1);
        this._tlpRoot.Controls.Add(this._grpDownloadOptions, 0, 2);
        this._tlpRoot.Dock = System.Windows.Forms.DockStyle.Fill;
        this._tlpRoot.Name = "_tlpRoot";
        this._tlpRoot.RowCount = 3;
        this._tlpRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 100F));
        this._tlpRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 75F));
        this._tlpRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 170F));
        this._tlpRoot.TabIndex = 0;

        // Buttons panel
        this._panelButtons.AutoSize = true;
        this._panelButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this._panelButtons.Controls.Add(this._btnOK);
        this._panelButtons.Controls.Add(this._btnCancel);
        this._panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
        this._panelButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
        this._panelButtons.Location = new System.Drawing.Point(12, 200);
        this._panelButtons.Margin = new System.Windows.Forms.Padding(4);
        this._panelButtons.Name = "_panelButtons";
        this._panelButtons.Padding = new System.Windows.Forms.Padding(0, 8, 0, 4);
        this._panelButtons.Size = new System.Drawing.Size(576, 50);
        this._panelButtons.TabIndex = 2;
        this._panelButtons.WrapContents = false;

        // OK button
        this._btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        this._btnOK.Location = new System.Drawing.Point(480, 12);
        this._btnOK.Margin = new System.Windows.Forms.Padding(6, 4, 6, 4);
        this._btnOK.Name = "_btnOK";
        this._btnOK.Size = new System.Drawing.Size(90, 34);
        this._btnOK.TabIndex = 0;
        this._btnOK.Text = "OK";
        this._btnOK.Click += new System.EventHandler(this.OnOKButton_Click);

        // Cancel button
        this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this._btnCancel.Location = new System.Drawing.Point(378, 12);
        this._btnCancel.Margin = new System.Windows.Forms.Padding(6, 4, 6, 4);
        this._btnCancel.Name = "_btnCancel";
        this._btnCancel.Size = new System.Drawing.Size(90, 34);
        this._btnCancel.TabIndex = 1;
        this._btnCancel.Text = "Cancel";

        // Form
        this.AcceptButton = this._btnOK;
        this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 19F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this._btnCancel;
        this.ClientSize = new System.Drawing.Size(600, 430);
        this.Controls.Add(this._tlpRoot);
        this.Controls.Add(this._panelButtons);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.HelpButton = true;
        this.Margin = new System.Windows.Forms.Padding(4);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "SettingsForm";
        this.Padding = new System.Windows.Forms.Padding(5);
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Settings";

        ((System.ComponentModel.ISupportInitialize)(this._grpAutoCADVersion)).EndInit();
        this._grpAutoCADVersion.ResumeLayout(false);
        this._tlpAutoCADVersion.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this._v2027RadioBtn.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this._v2022RadioBtn.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this._v2023RadioBtn.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this._v2024RadioBtn.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this._v2025RadioBtn.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this._v2026RadioBtn.Properties)).EndInit();

        ((System.ComponentModel.ISupportInitialize)(this._grpOptions)).EndInit();
        this._grpOptions.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this._chkNoCompletionDialog.Properties)).EndInit();

        ((System.ComponentModel.ISupportInitialize)(this._grpDownloadOptions)).EndInit();
        this._grpDownloadOptions.ResumeLayout(false);
        this._tlpDownloadOptions.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this._rbDlNone.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this._rbDlZip.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this._rbDlAllPt.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this._rbDlAll.Properties)).EndInit();

        this._tlpRoot.ResumeLayout(false);
        this._tlpRoot.PerformLayout();
        this._panelButtons.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
