/*
 * Builds a small export panel for a middleware whose project is a folder. Four subclasses share it
 * and differ only in name, in whether the run-editor box shows, and in the starting folder. The
 * constructor fills the fields from a per-type static options object. The text box and the browse
 * dialog feed UpdateControls, which enables OK only for an existing folder, and the OK click
 * writes the choices back into that object. The static field exists once per closed type T, so
 * ADX2, FMOD, Wwise and Unity panels each remember their own last choices.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using cylerelAudioExporter;

namespace Norvevik.CustomControl.Exporters
{
    /// <summary>
    /// Export panel for a middleware whose project is a folder: the project folder, and whether to
    /// start the editor after the export. OK is enabled only when the folder exists. The choices
    /// carry over to the next panel of the same kind, as in GameMakerControl.
    /// </summary>
    public class ProjectExportControl<T> : UserControl where T : Options, new()
    {
        /// <summary>
        /// There is one instance per closed generic type, and it starts as a fresh T, so the first
        /// panel of a kind sees that type's defaults.
        /// </summary>
        private static T m_lastOptions = new T();
        private T m_options;
        private TextBox m_txtProject;
        private CheckBox m_chkRunEditor;
        private Button m_btnOk;

        public T Options
        {
            get { return m_options; }
            set { m_options = value; }
        }

        public ProjectExportControl(string middlewareName, bool canRunEditor, string defaultProject)
        {
            // m_options refers to the same object as m_lastOptions, so a default project written
            // below stays for later panels too; it is used only while the stored path is empty.
            m_options = m_lastOptions;
            if (m_options.ExportPath == "" && defaultProject != null)
            {
                m_options.ExportPath = defaultProject;
            }
            BackColor = Color.White;
            Size = new Size(445, 100);

            Label label = new Label();
            label.Text = middlewareName + "プロジェクト";
            label.Location = new Point(8, 8);
            label.Size = new Size(116, 19);
            label.TextAlign = ContentAlignment.MiddleLeft;

            m_txtProject = new TextBox();
            m_txtProject.Name = "m_txtProject";
            m_txtProject.Location = new Point(130, 8);
            m_txtProject.Size = new Size(282, 20);
            m_txtProject.Text = m_options.ExportPath;
            // This is attached after the initial Text is set, because UpdateControls reads
            // m_btnOk, which stays null until it is created further down.
            m_txtProject.TextChanged += (sender, e) => UpdateControls();

            Button browse = new Button();
            browse.Text = "...";
            browse.Location = new Point(418, 8);
            browse.Size = new Size(19, 19);
            browse.Click += m_btnProjectBrowse_Click;

            m_chkRunEditor = new CheckBox();
            m_chkRunEditor.Name = "m_chkRunEditor";
            m_chkRunEditor.Text = "エクスポート後に" + middlewareName + "を起動する";
            m_chkRunEditor.Location = new Point(8, 40);
            m_chkRunEditor.AutoSize = true;
            m_chkRunEditor.Checked = m_options.RunEditorAfterExport;
            m_chkRunEditor.Visible = canRunEditor;

            m_btnOk = new Button();
            m_btnOk.Name = "m_btnOk";
            m_btnOk.Text = "OK";
            m_btnOk.DialogResult = DialogResult.OK;
            m_btnOk.Location = new Point(281, 72);
            m_btnOk.Size = new Size(75, 21);
            m_btnOk.Click += m_btnOk_Click;

            Button cancel = new Button();
            cancel.Name = "m_btnCancel";
            cancel.Text = "キャンセル";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(362, 72);
            cancel.Size = new Size(75, 21);

            Controls.AddRange(new Control[] { label, m_txtProject, browse, m_chkRunEditor, m_btnOk, cancel });
            // Runs once so that OK starts disabled when the stored folder is empty or no longer
            // exists.
            UpdateControls();
        }

        private void m_btnProjectBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // The dialog opens at the typed folder; accepting it changes the text, which runs
                // UpdateControls again through TextChanged.
                dialog.SelectedPath = m_txtProject.Text;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    m_txtProject.Text = dialog.SelectedPath;
                }
            }
        }

        private void m_btnOk_Click(object sender, EventArgs e)
        {
            m_options.ExportPath = m_txtProject.Text;
            // A hidden box stores false whatever its checked state, so Unity panels never ask to
            // run the editor.
            m_options.RunEditorAfterExport = m_chkRunEditor.Visible && m_chkRunEditor.Checked;
            m_lastOptions = m_options;
        }

        private void UpdateControls()
        {
            // Checked on every keystroke: a half-typed path that names no existing folder keeps OK
            // disabled until it does.
            m_btnOk.Enabled = m_txtProject.Text != "" && Directory.Exists(m_txtProject.Text);
        }
    }

    public class ADX2Control : ProjectExportControl<ADX2Options>
    {
        public ADX2Control() : base("ADX2", true, null) { }
    }

    public class FMODControl : ProjectExportControl<FMODOptions>
    {
        public FMODControl() : base("FMOD Studio", true, null) { }
    }

    public class WwiseControl : ProjectExportControl<WwiseOptions>
    {
        public WwiseControl() : base("Wwise", true, null) { }
    }

    /// <summary>
    /// Unity has no editor path in the settings; the project starts as the one set in the settings.
    /// </summary>
    public class UnityControl : ProjectExportControl<UnityOptions>
    {
        /// <summary>
        /// The Unity panel starts at the project path from the settings, but only when its
        /// remembered path is empty.
        /// </summary>
        public UnityControl() : base("Unity", false, Program.Settings.UnityProjects) { }
    }
}
