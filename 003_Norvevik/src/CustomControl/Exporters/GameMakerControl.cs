/*
 * A WinForms panel that edits the settings for exporting audio into a GameMaker project. On Load
 * it takes the class-wide last-used options, checks the stored project path, and sets the radio
 * buttons and combo boxes from those options and the supported-value lists. Browsing picks a
 * project file, shows a warning for any file GameMakerUtils rejects, and otherwise goes through
 * ChangeProjectFile, which records the path and calls UpdateControls to enable the inputs and
 * reload the audio groups. OK writes the controls back into the options and stores them for the
 * next instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Norvevik.Forms;
using cylerelAudioExporter;

namespace Norvevik.CustomControl.Exporters {
    public class GameMakerControl : UserControl {
        /// <summary>
        /// Set only by ChangeProjectFile; UpdateControls uses it to enable the format inputs and
        /// the OK button, so OK stays disabled until a path has passed IsValidProject.
        /// </summary>
        private bool m_bHasValidProject;
        /// <summary>
        /// Static, so it is shared by every instance of this control: Load reads it and OK writes
        /// it, which carries settings from one opening of the panel to the next.
        /// </summary>
        private static GameMakerOptions m_lastOptions = new GameMakerOptions();
        /// <summary>
        /// Load replaces m_options with m_lastOptions, so a value assigned here before Load is not
        /// what the panel shows.
        /// </summary>
        public GameMakerOptions Options {
            get {
                return this.m_options;
            }
            set {
                this.m_options = value;
            }
        }

        GameMakerOptions m_options = new GameMakerOptions();
        /// <summary>
        /// Empty until a browse in this instance returns OK; while empty, the dialog opens in the
        /// user's Personal (Documents) folder.
        /// </summary>
        string m_lastOpenProjectFolder = "";

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox m_txtGameMakerProject;
        private System.Windows.Forms.Button m_btnProjectBrowse;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button m_btnCancel;
        private System.Windows.Forms.Button m_btnOk;
        private System.Windows.Forms.CheckBox m_chkRunGameMaker;
        private cylerel.Controls.cylerelGroupbox cylerelGroupbox1;
        private cylerel.Controls.cylerelGroupbox cylerelGroupbox2;
        private System.Windows.Forms.OpenFileDialog m_openFileDialog;
        private System.Windows.Forms.RadioButton m_radioAttributes4;
        private System.Windows.Forms.RadioButton m_radioAttributes3;
        private System.Windows.Forms.RadioButton m_radioAttributes2;
        private System.Windows.Forms.RadioButton m_radioAttributes1;
        private System.Windows.Forms.ComboBox m_cbType;
        private System.Windows.Forms.ComboBox m_cbBitDepth;
        private System.Windows.Forms.ComboBox m_cbBitRate;
        private System.Windows.Forms.ComboBox m_cbSampleRate;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox m_cmbAudioGroup;

        public GameMakerControl() {
            InitializeComponent();
        }


        private void m_btnProjectBrowse_Click(object sender, EventArgs e) {
            m_openFileDialog.DefaultExt = "gmx";
            m_openFileDialog.Filter = "GameMakerプロジェクト|*.yyp|全てのファイル|*.*";
            m_openFileDialog.Title = "GameMakerプロジェクトの選択";

            m_openFileDialog.FileName = "";
            m_openFileDialog.Multiselect = false;
            m_openFileDialog.CheckFileExists = true;
            if (m_lastOpenProjectFolder != "") {
                m_openFileDialog.InitialDirectory = m_lastOpenProjectFolder;
            } else {
                m_openFileDialog.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            if (m_openFileDialog.ShowDialog() == DialogResult.OK) {
                // The folder is remembered before validation, so even a rejected file sets where
                // the next browse starts.
                m_lastOpenProjectFolder = System.IO.Path.GetDirectoryName(m_openFileDialog.FileName);
                if (!GameMakerUtils.IsValidProject(m_openFileDialog.FileName)) {
                    ConfirmWindow confirm = new ConfirmWindow("このファイルはGameMakerプロジェクトではありません!", ConfirmWindow.ConfirmWindowButtons.OK);
                    confirm.Size = new Size(240, 120);
                    DropShadowForm frmConfirm = new DropShadowForm(DropShadowForm.MessageType.Warning, confirm, "エラー");
                    frmConfirm.ShowDialog();

                    return;
                }
                ChangeProjectFile(m_openFileDialog.FileName);
                // After a valid file, ChangeProjectFile has already put the same path into both
                // the text box and ExportPath.
                Options.ExportPath = m_txtGameMakerProject.Text;
            }
        }

        private void m_btnOk_Click(object sender, EventArgs e) {
            Options.ExportPath = m_txtGameMakerProject.Text;
            // The four checks are independent, so if no radio is checked, Compression keeps its
            // previous value.
            if (m_radioAttributes1.Checked) {
                m_options.Compression = GameMakerOptions.CompressionMode.Uncompressed;
            }
            if (m_radioAttributes2.Checked) {
                m_options.Compression = GameMakerOptions.CompressionMode.Compressed;
            }
            if (m_radioAttributes3.Checked) {
                m_options.Compression = GameMakerOptions.CompressionMode.UncompressedNonStream;
            }
            if (m_radioAttributes4.Checked) {
                m_options.Compression = GameMakerOptions.CompressionMode.Streamed;
            }
            // A combo left without a selection keeps the option as it was; no group chosen is none.
            m_options.SampleRate = (uint?)m_cbSampleRate.SelectedItem ?? m_options.SampleRate;
            m_options.BitRate = (uint?)m_cbBitRate.SelectedItem ?? m_options.BitRate;
            m_options.BitDepth = (uint?)m_cbBitDepth.SelectedItem ?? m_options.BitDepth;
            // The index is cast straight to the enum. It matches the names that Load added from
            // Enum.GetNames as long as the enum values run 0, 1, 2 in declaration order.
            m_options.PositionType = (GameMakerOptions.PositioningTypes)(m_cbType.SelectedIndex);
            Options.RunEditorAfterExport = m_chkRunGameMaker.Checked;
            m_options.AudioGroup = (string)m_cmbAudioGroup.SelectedItem ?? "";

            // Only OK stores the options; the Cancel handler is empty, so cancelled edits are not
            // kept for the next Load.
            m_lastOptions = m_options;
        }

        /// <summary>
        /// Cancelling is reported through the button's DialogResult, which InitializeComponent
        /// sets, not through this handler.
        /// </summary>
        private void m_btnCancel_Click(object sender, EventArgs e) {

        }

        private void GameMakerControl_Load(object sender, EventArgs e) {
            m_options = m_lastOptions;
            // This runs before the combos are filled below, so the audio group list and the
            // enabled states are set first. On first use ExportPath may not be a valid project,
            // which leaves the inputs disabled.
            ChangeProjectFile(Options.ExportPath);
            m_chkRunGameMaker.Checked = Options.RunEditorAfterExport;
            if (m_options.Compression == GameMakerOptions.CompressionMode.Uncompressed) {
                m_radioAttributes1.Checked = true;
            }
            if (m_options.Compression == GameMakerOptions.CompressionMode.Compressed) {
                m_radioAttributes2.Checked = true;
            }
            if (m_options.Compression == GameMakerOptions.CompressionMode.UncompressedNonStream) {
                m_radioAttributes3.Checked = true;
            }
            if (m_options.Compression == GameMakerOptions.CompressionMode.Streamed) {
                m_radioAttributes4.Checked = true;
            }
            foreach (uint rates in GameMakerOptions.SupportedBitRates) {
                m_cbBitRate.Items.Add(rates);
            }
            // The item is matched by value against the boxed uints added above. For example, a
            // stored bit rate of 100 that is not in SupportedBitRates leaves no selection, and OK
            // then keeps 100 through its ?? fallback.
            m_cbBitRate.SelectedItem = m_options.BitRate;
            foreach (uint depths in GameMakerOptions.SupportedBitDepths) {
                m_cbBitDepth.Items.Add(depths);
            }
            m_cbBitDepth.SelectedItem = m_options.BitDepth;
            foreach (uint rates in GameMakerOptions.SupportedSampleRates) {
                m_cbSampleRate.Items.Add(rates);
            }
            m_cbSampleRate.SelectedItem = m_options.SampleRate;
            foreach (string type in Enum.GetNames(typeof(GameMakerOptions.PositioningTypes))) {
                m_cbType.Items.Add(type);
            }
            m_cbType.SelectedIndex = (int)m_options.PositionType;
        }

        #region Methods

        /// <summary>
        /// An invalid path leaves ExportPath and the text box as they were and only clears the
        /// valid flag. UpdateControls runs in both cases.
        /// </summary>
        private void ChangeProjectFile(string projectFile) {
            if (GameMakerUtils.IsValidProject(projectFile)) {
                Options.ExportPath = projectFile;
                m_txtGameMakerProject.Text = projectFile;
                m_bHasValidProject = true;
            } else {
                m_bHasValidProject = false;
            }
            UpdateControls();
        }

        /// <summary>
        /// The audio groups are reloaded whenever ExportPath is non-empty, even if the last check
        /// failed. IndexOf gives -1 when the stored group is absent, which leaves the combo blank,
        /// and OK then saves "". The combo is enabled only when at least one group was found.
        /// </summary>
        private void UpdateControls() {
            m_cbBitRate.Enabled = m_bHasValidProject;
            m_cbBitDepth.Enabled = m_bHasValidProject;
            m_cbSampleRate.Enabled = m_bHasValidProject;
            m_cbType.Enabled = m_bHasValidProject;
            m_radioAttributes1.Enabled = m_bHasValidProject;
            m_radioAttributes2.Enabled = m_bHasValidProject;
            m_radioAttributes3.Enabled = m_bHasValidProject;
            m_radioAttributes4.Enabled = m_bHasValidProject;
            m_btnOk.Enabled = m_bHasValidProject;
            if (Options.ExportPath != string.Empty) {
                m_cmbAudioGroup.Items.Clear();
                m_cmbAudioGroup.Items.AddRange(GameMakerUtils.GetAudioGroups(Options.ExportPath).ToArray());
                if (m_cmbAudioGroup.Items.Count != 0) {
                    m_cmbAudioGroup.SelectedIndex = m_cmbAudioGroup.Items.IndexOf(m_options.AudioGroup);
                }
                m_cmbAudioGroup.Enabled = m_cmbAudioGroup.Items.Count != 0;
            }
        }
        #endregion

        /// <summary>
        /// InitializeComponent never assigns components, so in practice only the base disposal runs
        /// here.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The four compression radios share one group box, so only one of them can be checked at a
        /// time. OK and Cancel carry DialogResult values for the hosting form, and the Load handler
        /// is attached at the end.
        /// </summary>
        private void InitializeComponent() {
            this.label1 = new System.Windows.Forms.Label();
            this.m_txtGameMakerProject = new System.Windows.Forms.TextBox();
            this.m_btnProjectBrowse = new System.Windows.Forms.Button();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_btnOk = new System.Windows.Forms.Button();
            this.m_chkRunGameMaker = new System.Windows.Forms.CheckBox();
            this.m_openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.label3 = new System.Windows.Forms.Label();
            this.m_cmbAudioGroup = new System.Windows.Forms.ComboBox();
            this.cylerelGroupbox2 = new cylerel.Controls.cylerelGroupbox();
            this.m_radioAttributes4 = new System.Windows.Forms.RadioButton();
            this.m_radioAttributes3 = new System.Windows.Forms.RadioButton();
            this.m_radioAttributes2 = new System.Windows.Forms.RadioButton();
            this.m_radioAttributes1 = new System.Windows.Forms.RadioButton();
            this.cylerelGroupbox1 = new cylerel.Controls.cylerelGroupbox();
            this.m_cbType = new System.Windows.Forms.ComboBox();
            this.m_cbBitDepth = new System.Windows.Forms.ComboBox();
            this.m_cbBitRate = new System.Windows.Forms.ComboBox();
            this.m_cbSampleRate = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.cylerelGroupbox2.SuspendLayout();
            this.cylerelGroupbox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Margin = new System.Windows.Forms.Padding(3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(116, 19);
            this.label1.TabIndex = 0;
            this.label1.Text = "GameMakerプロジェクト";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_txtGameMakerProject
            // 
            this.m_txtGameMakerProject.Location = new System.Drawing.Point(130, 8);
            this.m_txtGameMakerProject.Name = "m_txtGameMakerProject";
            this.m_txtGameMakerProject.ReadOnly = true;
            this.m_txtGameMakerProject.Size = new System.Drawing.Size(282, 20);
            this.m_txtGameMakerProject.TabIndex = 1;
            this.m_txtGameMakerProject.TabStop = false;
            // 
            // m_btnProjectBrowse
            // 
            this.m_btnProjectBrowse.Location = new System.Drawing.Point(418, 8);
            this.m_btnProjectBrowse.Name = "m_btnProjectBrowse";
            this.m_btnProjectBrowse.Size = new System.Drawing.Size(19, 19);
            this.m_btnProjectBrowse.TabIndex = 2;
            this.m_btnProjectBrowse.Text = "...";
            this.m_btnProjectBrowse.UseVisualStyleBackColor = true;
            this.m_btnProjectBrowse.Click += new System.EventHandler(this.m_btnProjectBrowse_Click);
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Location = new System.Drawing.Point(362, 240);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(75, 21);
            this.m_btnCancel.TabIndex = 11;
            this.m_btnCancel.Text = "キャンセル";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
            // 
            // m_btnOk
            // 
            this.m_btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_btnOk.Location = new System.Drawing.Point(281, 240);
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.Size = new System.Drawing.Size(75, 21);
            this.m_btnOk.TabIndex = 10;
            this.m_btnOk.Text = "OK";
            this.m_btnOk.UseVisualStyleBackColor = true;
            this.m_btnOk.Click += new System.EventHandler(this.m_btnOk_Click);
            // 
            // m_chkRunGameMaker
            // 
            this.m_chkRunGameMaker.AutoSize = true;
            this.m_chkRunGameMaker.Location = new System.Drawing.Point(8, 218);
            this.m_chkRunGameMaker.Name = "m_chkRunGameMaker";
            this.m_chkRunGameMaker.Size = new System.Drawing.Size(247, 17);
            this.m_chkRunGameMaker.TabIndex = 9;
            this.m_chkRunGameMaker.Text = "エクスポート後にGameMaker: Studioを起動する";
            this.m_chkRunGameMaker.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(226, 33);
            this.label3.Margin = new System.Windows.Forms.Padding(20, 3, 3, 3);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(88, 20);
            this.label3.TabIndex = 5;
            this.label3.Text = "オーディオグループ";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_cmbAudioGroup
            // 
            this.m_cmbAudioGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmbAudioGroup.Enabled = false;
            this.m_cmbAudioGroup.FormattingEnabled = true;
            this.m_cmbAudioGroup.Location = new System.Drawing.Point(320, 33);
            this.m_cmbAudioGroup.Name = "m_cmbAudioGroup";
            this.m_cmbAudioGroup.Size = new System.Drawing.Size(117, 21);
            this.m_cmbAudioGroup.TabIndex = 6;
            // 
            // cylerelGroupbox2
            // 
            this.cylerelGroupbox2.AutoSize = true;
            this.cylerelGroupbox2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.cylerelGroupbox2.ColorBorder = System.Drawing.Color.Silver;
            this.cylerelGroupbox2.ColorSection = System.Drawing.Color.WhiteSmoke;
            this.cylerelGroupbox2.ColorText = System.Drawing.Color.Orange;
            this.cylerelGroupbox2.Controls.Add(this.m_radioAttributes4);
            this.cylerelGroupbox2.Controls.Add(this.m_radioAttributes3);
            this.cylerelGroupbox2.Controls.Add(this.m_radioAttributes2);
            this.cylerelGroupbox2.Controls.Add(this.m_radioAttributes1);
            this.cylerelGroupbox2.Location = new System.Drawing.Point(8, 66);
            this.cylerelGroupbox2.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.cylerelGroupbox2.Name = "cylerelGroupbox2";
            this.cylerelGroupbox2.Size = new System.Drawing.Size(214, 147);
            this.cylerelGroupbox2.TabIndex = 7;
            this.cylerelGroupbox2.TabStop = false;
            this.cylerelGroupbox2.Text = "アトリビュート";
            // 
            // m_radioAttributes4
            // 
            this.m_radioAttributes4.BackColor = System.Drawing.Color.WhiteSmoke;
            this.m_radioAttributes4.Location = new System.Drawing.Point(6, 108);
            this.m_radioAttributes4.Name = "m_radioAttributes4";
            this.m_radioAttributes4.Size = new System.Drawing.Size(202, 20);
            this.m_radioAttributes4.TabIndex = 3;
            this.m_radioAttributes4.TabStop = true;
            this.m_radioAttributes4.Text = "圧縮 - ストリーム";
            this.m_radioAttributes4.UseVisualStyleBackColor = false;
            // 
            // m_radioAttributes3
            // 
            this.m_radioAttributes3.BackColor = System.Drawing.Color.WhiteSmoke;
            this.m_radioAttributes3.Location = new System.Drawing.Point(6, 82);
            this.m_radioAttributes3.Name = "m_radioAttributes3";
            this.m_radioAttributes3.Size = new System.Drawing.Size(202, 20);
            this.m_radioAttributes3.TabIndex = 2;
            this.m_radioAttributes3.TabStop = true;
            this.m_radioAttributes3.Text = "圧縮 (ロード時に解凍) - 非ストリーム";
            this.m_radioAttributes3.UseVisualStyleBackColor = false;
            // 
            // m_radioAttributes2
            // 
            this.m_radioAttributes2.BackColor = System.Drawing.Color.WhiteSmoke;
            this.m_radioAttributes2.Location = new System.Drawing.Point(6, 56);
            this.m_radioAttributes2.Name = "m_radioAttributes2";
            this.m_radioAttributes2.Size = new System.Drawing.Size(202, 20);
            this.m_radioAttributes2.TabIndex = 1;
            this.m_radioAttributes2.TabStop = true;
            this.m_radioAttributes2.Text = "圧縮 - 非ストリーム";
            this.m_radioAttributes2.UseVisualStyleBackColor = false;
            // 
            // m_radioAttributes1
            // 
            this.m_radioAttributes1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.m_radioAttributes1.Location = new System.Drawing.Point(6, 30);
            this.m_radioAttributes1.Margin = new System.Windows.Forms.Padding(3, 15, 3, 3);
            this.m_radioAttributes1.Name = "m_radioAttributes1";
            this.m_radioAttributes1.Size = new System.Drawing.Size(202, 20);
            this.m_radioAttributes1.TabIndex = 0;
            this.m_radioAttributes1.TabStop = true;
            this.m_radioAttributes1.Text = "非圧縮 - 非ストリーム";
            this.m_radioAttributes1.UseVisualStyleBackColor = false;
            // 
            // cylerelGroupbox1
            // 
            this.cylerelGroupbox1.AutoSize = true;
            this.cylerelGroupbox1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.cylerelGroupbox1.ColorBorder = System.Drawing.Color.Silver;
            this.cylerelGroupbox1.ColorSection = System.Drawing.Color.WhiteSmoke;
            this.cylerelGroupbox1.ColorText = System.Drawing.Color.Orange;
            this.cylerelGroupbox1.Controls.Add(this.m_cbType);
            this.cylerelGroupbox1.Controls.Add(this.m_cbBitDepth);
            this.cylerelGroupbox1.Controls.Add(this.m_cbBitRate);
            this.cylerelGroupbox1.Controls.Add(this.m_cbSampleRate);
            this.cylerelGroupbox1.Controls.Add(this.label9);
            this.cylerelGroupbox1.Controls.Add(this.label8);
            this.cylerelGroupbox1.Controls.Add(this.label2);
            this.cylerelGroupbox1.Controls.Add(this.label7);
            this.cylerelGroupbox1.Controls.Add(this.label5);
            this.cylerelGroupbox1.Controls.Add(this.label6);
            this.cylerelGroupbox1.Location = new System.Drawing.Point(228, 66);
            this.cylerelGroupbox1.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.cylerelGroupbox1.Name = "cylerelGroupbox1";
            this.cylerelGroupbox1.Size = new System.Drawing.Size(210, 148);
            this.cylerelGroupbox1.TabIndex = 8;
            this.cylerelGroupbox1.TabStop = false;
            this.cylerelGroupbox1.Text = "ターゲットオプション";
            // 
            // m_cbType
            // 
            this.m_cbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cbType.FormattingEnabled = true;
            this.m_cbType.Location = new System.Drawing.Point(82, 108);
            this.m_cbType.Name = "m_cbType";
            this.m_cbType.Size = new System.Drawing.Size(95, 21);
            this.m_cbType.TabIndex = 9;
            // 
            // m_cbBitDepth
            // 
            this.m_cbBitDepth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cbBitDepth.FormattingEnabled = true;
            this.m_cbBitDepth.Location = new System.Drawing.Point(82, 82);
            this.m_cbBitDepth.Name = "m_cbBitDepth";
            this.m_cbBitDepth.Size = new System.Drawing.Size(95, 21);
            this.m_cbBitDepth.TabIndex = 7;
            // 
            // m_cbBitRate
            // 
            this.m_cbBitRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cbBitRate.FormattingEnabled = true;
            this.m_cbBitRate.Location = new System.Drawing.Point(82, 56);
            this.m_cbBitRate.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.m_cbBitRate.Name = "m_cbBitRate";
            this.m_cbBitRate.Size = new System.Drawing.Size(95, 21);
            this.m_cbBitRate.TabIndex = 4;
            // 
            // m_cbSampleRate
            // 
            this.m_cbSampleRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cbSampleRate.FormattingEnabled = true;
            this.m_cbSampleRate.Location = new System.Drawing.Point(82, 30);
            this.m_cbSampleRate.Margin = new System.Windows.Forms.Padding(3, 15, 0, 3);
            this.m_cbSampleRate.Name = "m_cbSampleRate";
            this.m_cbSampleRate.Size = new System.Drawing.Size(95, 21);
            this.m_cbSampleRate.TabIndex = 1;
            // 
            // label9
            // 
            this.label9.BackColor = System.Drawing.Color.WhiteSmoke;
            this.label9.Location = new System.Drawing.Point(6, 56);
            this.label9.Margin = new System.Windows.Forms.Padding(3);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(70, 20);
            this.label9.TabIndex = 3;
            this.label9.Text = "ビットレート";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label8
            // 
            this.label8.BackColor = System.Drawing.Color.WhiteSmoke;
            this.label8.Location = new System.Drawing.Point(6, 30);
            this.label8.Margin = new System.Windows.Forms.Padding(3, 15, 3, 3);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(70, 20);
            this.label8.TabIndex = 0;
            this.label8.Text = "サンプルレート";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.WhiteSmoke;
            this.label2.Location = new System.Drawing.Point(6, 108);
            this.label2.Margin = new System.Windows.Forms.Padding(3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(70, 20);
            this.label2.TabIndex = 8;
            this.label2.Text = "タイプ";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label7
            // 
            this.label7.BackColor = System.Drawing.Color.WhiteSmoke;
            this.label7.Location = new System.Drawing.Point(6, 82);
            this.label7.Margin = new System.Windows.Forms.Padding(3);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(70, 20);
            this.label7.TabIndex = 6;
            this.label7.Text = "ビット深度";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.Color.WhiteSmoke;
            this.label5.Location = new System.Drawing.Point(177, 38);
            this.label5.Margin = new System.Windows.Forms.Padding(0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(20, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Hz";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.BackColor = System.Drawing.Color.WhiteSmoke;
            this.label6.Location = new System.Drawing.Point(177, 64);
            this.label6.Margin = new System.Windows.Forms.Padding(0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(30, 13);
            this.label6.TabIndex = 5;
            this.label6.Text = "kbps";
            // 
            // GameMakerControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.m_cmbAudioGroup);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cylerelGroupbox2);
            this.Controls.Add(this.cylerelGroupbox1);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_chkRunGameMaker);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_txtGameMakerProject);
            this.Controls.Add(this.m_btnProjectBrowse);
            this.Name = "GameMakerControl";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(445, 269);
            this.Load += new System.EventHandler(this.GameMakerControl_Load);
            this.cylerelGroupbox2.ResumeLayout(false);
            this.cylerelGroupbox1.ResumeLayout(false);
            this.cylerelGroupbox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
