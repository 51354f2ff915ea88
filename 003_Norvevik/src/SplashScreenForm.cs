/*
 * Shows a borderless, screen-centered window holding the banner bitmap with a 12 px progress bar
 * below it, and sets the client size to fit both exactly. Progress is first stored in m_progress
 * and then copied into the bar on the form's own thread. That happens through BeginInvoke once the
 * window handle exists, and in OnLoad for any value set before that.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Norvevik
{
    /// <summary>
    /// 起動中に表示するスプラッシュスクリーンです。BannerManager のバナーと、読み込みの進み具合を表示します。
    /// </summary>
    public class SplashScreenForm : Form
    {
        private ProgressBar m_progressBar;
        private int m_progress;

        public SplashScreenForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            BackColor = Color.White;

            Bitmap banner = Program.BannerManager.BannerBitmap;
            PictureBox bannerBox = new PictureBox();
            bannerBox.Name = "m_picBanner";
            bannerBox.Image = banner;
            bannerBox.Size = banner.Size;
            bannerBox.Location = new Point(0, 0);

            m_progressBar = new ProgressBar();
            m_progressBar.Location = new Point(0, banner.Height);
            m_progressBar.Size = new Size(banner.Width, 12);
            m_progressBar.Minimum = 0;
            m_progressBar.Maximum = 100;

            ClientSize = new Size(banner.Width, banner.Height + 12);
            Controls.Add(bannerBox);
            Controls.Add(m_progressBar);
        }

        /// <summary>
        /// 進み具合 (0..100) を設定します。別のスレッドから呼ばれるので、表示はこのフォームのスレッドで更新します。
        /// </summary>
        public void SetProgressInternal(int percent)
        {
            m_progress = percent;
            // BeginInvoke needs a window handle, so before one exists only the field is set;
            // OnLoad shows the value later, so early progress is kept.
            if (IsHandleCreated)
            {
                BeginInvoke((MethodInvoker)ShowProgress);
            }
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            ShowProgress();
        }

        private void ShowProgress()
        {
            // The value must be within 0..100, the bar's Minimum and Maximum.
            m_progressBar.Value = m_progress;
        }
    }
}
