/*
 * Builds a settings form as a three-column table of rows: a label, an editor, and for paths a
 * "..." browse button. Each row takes the value that Program.Settings holds when the control is
 * created. AddPathRow creates a text box and a browse button and passes them to AddRow, which
 * appends one fixed-height row; the constructor keeps each editor in a field. Clicking OK copies
 * every editor's value back into Program.Settings and calls Write. Cancel has no handler and only
 * sets the dialog result, so the stored settings stay as loaded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Norvevik.Forms
{
    /// <summary>
    /// 設定画面です。Program.Settings の全ての値を表示し、OK で Program.Settings に入れて
    /// レジストリに書き込みます。キャンセルでは何も変えません。
    /// </summary>
    public class SettingsControl : UserControl
    {
        private ComboBox m_cmbDefaultExporter;
        private TextBox m_txtADX2Executable;
        private TextBox m_txtFMODExecutable;
        private TextBox m_txtWwiseExecutable;
        private TextBox m_txtGameMakerExecutable;
        private TextBox m_txtUnityProjects;
        private TextBox m_txtSampleEditor;
        private TextBox m_txtDefaultSoundFolder;
        private TextBox m_txtDefaultAudioFilesFolder;
        private NumericUpDown m_numNumVariations;
        private CheckBox m_chkVariationsForGameExportOnly;
        private CheckBox m_chkAnimationEnabled;
        private TableLayoutPanel m_table;

        public SettingsControl()
        {
            Settings settings = Program.Settings;
            BackColor = Color.White;
            // Twelve rows of 26 px take 312 px and the button bar takes 30 px, so 342 of the 345
            // px height are used.
            Size = new Size(480, 345);

            m_table = new TableLayoutPanel();
            m_table.Dock = DockStyle.Fill;
            m_table.ColumnCount = 3;
            // Column 0 holds the labels at 170 px, column 1 gives the editors all remaining width,
            // and column 2 is the 30 px column for the 24 px browse buttons.
            m_table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 170));
            m_table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            m_table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 30));

            m_cmbDefaultExporter = new ComboBox();
            m_cmbDefaultExporter.Name = "m_cmbDefaultExporter";
            // DropDownList limits the choice to the enum's names, which lets m_btnOk_Click parse
            // the selected string straight back with Enum.Parse.
            m_cmbDefaultExporter.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cmbDefaultExporter.Items.AddRange(Enum.GetNames(typeof(Settings.Exporter)));
            m_cmbDefaultExporter.SelectedItem = settings.DefaultExporter.ToString();
            AddRow("デフォルトのエクスポーター", m_cmbDefaultExporter, null);

            m_txtADX2Executable = AddPathRow("ADX2の実行ファイル", "m_txtADX2Executable", settings.ADX2Executable, false);
            m_txtFMODExecutable = AddPathRow("FMOD Studioの実行ファイル", "m_txtFMODExecutable", settings.FMODExecutable, false);
            m_txtWwiseExecutable = AddPathRow("Wwiseの実行ファイル", "m_txtWwiseExecutable", settings.WwiseExecutable, false);
            m_txtGameMakerExecutable = AddPathRow("GameMakerの実行ファイル", "m_txtGameMakerExecutable", settings.GameMakerExecutable, false);
            m_txtUnityProjects = AddPathRow("Unityプロジェクト", "m_txtUnityProjects", settings.UnityProjects, true);
            m_txtSampleEditor = AddPathRow("サウンドエディタ", "m_txtSampleEditor", settings.SampleEditor, false);
            m_txtDefaultSoundFolder = AddPathRow("サウンドファイルのフォルダ", "m_txtDefaultSoundFolder", settings.DefaultSoundFolder, true);
            m_txtDefaultAudioFilesFolder = AddPathRow("オーディオファイルのフォルダ", "m_txtDefaultAudioFilesFolder", settings.DefaultAudioFilesFolder, true);

            m_numNumVariations = new NumericUpDown();
            m_numNumVariations.Name = "m_numNumVariations";
            m_numNumVariations.Minimum = 1;
            m_numNumVariations.Maximum = 99;
            // The stored value is clamped into 1..99 first, because NumericUpDown rejects a Value
            // outside Minimum and Maximum; a stored 0 shows as 1 and a stored 150 shows as 99.
            m_numNumVariations.Value = Math.Max(1, Math.Min(99, settings.NumVariations));
            AddRow("バリエーション数", m_numNumVariations, null);

            m_chkVariationsForGameExportOnly = new CheckBox();
            m_chkVariationsForGameExportOnly.Name = "m_chkVariationsForGameExportOnly";
            m_chkVariationsForGameExportOnly.Text = "バリエーションはゲームエクスポートのみ";
            m_chkVariationsForGameExportOnly.AutoSize = true;
            m_chkVariationsForGameExportOnly.Checked = settings.VariationsForGameExportOnly;
            // An empty label keeps column 0 blank, so the check box lines up with the other
            // editors.
            AddRow("", m_chkVariationsForGameExportOnly, null);

            m_chkAnimationEnabled = new CheckBox();
            m_chkAnimationEnabled.Name = "m_chkAnimationEnabled";
            m_chkAnimationEnabled.Text = "アニメーションを表示する";
            m_chkAnimationEnabled.AutoSize = true;
            m_chkAnimationEnabled.Checked = settings.AnimationEnabled;
            AddRow("", m_chkAnimationEnabled, null);

            FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Height = 30;
            buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            Button cancel = new Button();
            cancel.Name = "m_btnCancel";
            cancel.Text = "キャンセル";
            cancel.DialogResult = DialogResult.Cancel;
            Button ok = new Button();
            ok.Name = "m_btnOk";
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            // Only OK gets a handler, so the settings change only on OK; Cancel carries just its
            // DialogResult.
            ok.Click += m_btnOk_Click;
            buttonPanel.Controls.Add(cancel);
            buttonPanel.Controls.Add(ok);

            // The table is added before the button bar because WinForms docks controls in reverse
            // collection order: the bar takes the bottom 30 px first, and the table fills what
            // remains.
            Controls.Add(m_table);
            Controls.Add(buttonPanel);
        }

        private void m_btnOk_Click(object sender, EventArgs e)
        {
            Settings settings = Program.Settings;
            // The combo box holds the enum names as strings, so the selected name is parsed back
            // into Settings.Exporter.
            settings.DefaultExporter = (Settings.Exporter)Enum.Parse(typeof(Settings.Exporter), (string)m_cmbDefaultExporter.SelectedItem);
            settings.ADX2Executable = m_txtADX2Executable.Text;
            settings.FMODExecutable = m_txtFMODExecutable.Text;
            settings.WwiseExecutable = m_txtWwiseExecutable.Text;
            settings.GameMakerExecutable = m_txtGameMakerExecutable.Text;
            settings.UnityProjects = m_txtUnityProjects.Text;
            settings.SampleEditor = m_txtSampleEditor.Text;
            settings.DefaultSoundFolder = m_txtDefaultSoundFolder.Text;
            settings.DefaultAudioFilesFolder = m_txtDefaultAudioFilesFolder.Text;
            // The control's range of 1..99 makes this cast to uint lossless.
            settings.NumVariations = (uint)m_numNumVariations.Value;
            settings.VariationsForGameExportOnly = m_chkVariationsForGameExportOnly.Checked;
            settings.AnimationEnabled = m_chkAnimationEnabled.Checked;
            // Write comes last so that it sees every value copied above.
            settings.Write();
        }

        private void AddRow(string labelText, Control control, Control button)
        {
            // RowCount++ yields the old count as this row's index: the first call fills row 0 and
            // leaves RowCount at 1.
            int row = m_table.RowCount++;
            // Every row gets the same fixed 26 px height, whatever control it holds.
            m_table.RowStyles.Add(new RowStyle(SizeType.Absolute, 26));
            Label label = new Label();
            label.Text = labelText;
            label.Dock = DockStyle.Fill;
            label.TextAlign = ContentAlignment.MiddleLeft;
            control.Dock = DockStyle.Fill;
            m_table.Controls.Add(label, 0, row);
            m_table.Controls.Add(control, 1, row);
            // Rows without a button, such as the combo box, the numeric box and the check boxes,
            // leave column 2 empty.
            if (button != null)
            {
                m_table.Controls.Add(button, 2, row);
            }
        }

        /// <summary>
        /// パスの入力欄と、ファイルまたはフォルダを選ぶ「...」ボタンの行を追加します。
        /// </summary>
        private TextBox AddPathRow(string labelText, string name, string value, bool isFolder)
        {
            TextBox textBox = new TextBox();
            textBox.Name = name;
            textBox.Text = value;
            Button browse = new Button();
            browse.Text = "...";
            browse.Size = new Size(24, 22);
            // The lambda captures this row's textBox and isFolder, so each browse button edits
            // only its own row.
            browse.Click += (sender, e) =>
            {
                if (isFolder)
                {
                    using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                    {
                        // The dialog starts at the path already typed, and the text is replaced
                        // only when the user confirms with OK; the using block disposes the dialog
                        // either way.
                        dialog.SelectedPath = textBox.Text;
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            textBox.Text = dialog.SelectedPath;
                        }
                    }
                }
                else
                {
                    using (OpenFileDialog dialog = new OpenFileDialog())
                    {
                        dialog.FileName = textBox.Text;
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            textBox.Text = dialog.FileName;
                        }
                    }
                }
            };
            AddRow(labelText, textBox, browse);
            // The box is returned so the constructor can keep it in a field for m_btnOk_Click.
            return textBox;
        }
    }
}
