using Norvevik.CustomControl.VisualParameter;
using System.Windows.Forms;

namespace Norvevik.CustomControl
{
    partial class NorvevikRandomRangeSlider
    {

        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing"> マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.m_lblCurrentValue = new System.Windows.Forms.Label();
            this.m_lblSliderName = new System.Windows.Forms.Label();
            this.m_pnlSlider = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // m_lblCurrentValue
            // 
            this.m_lblCurrentValue.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            this.m_lblCurrentValue.AutoSize = true;
            this.m_lblCurrentValue.Font = new System.Drawing.Font("MS UI Gothic", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.m_lblCurrentValue.Location = new System.Drawing.Point(499, 166);
            this.m_lblCurrentValue.Name = "m_lblCurrentValue";
            this.m_lblCurrentValue.Size = new System.Drawing.Size(22, 24);
            this.m_lblCurrentValue.TabIndex = 3;
            this.m_lblCurrentValue.Text = "0";
            this.m_lblCurrentValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_lblSliderName
            // 
            this.m_lblSliderName.AutoSize = true;
            this.m_lblSliderName.BackColor = System.Drawing.Color.Transparent;
            this.m_lblSliderName.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.m_lblSliderName.Location = new System.Drawing.Point(-2, 0);
            this.m_lblSliderName.Name = "m_lblSliderName";
            this.m_lblSliderName.Size = new System.Drawing.Size(87, 16);
            this.m_lblSliderName.TabIndex = 0;
            this.m_lblSliderName.Text = "Slider name";
            // 
            // m_pnlSlider
            // 
            this.m_pnlSlider.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            this.m_pnlSlider.AutoSize = true;
            this.m_pnlSlider.Location = new System.Drawing.Point(3, 19);
            this.m_pnlSlider.Name = "m_pnlSlider";
            this.m_pnlSlider.Size = new System.Drawing.Size(436, 171);
            this.m_pnlSlider.TabIndex = 2;
            this.m_pnlSlider.Paint += new System.Windows.Forms.PaintEventHandler(this.m_pnlSlider_Paint);
            this.m_pnlSlider.MouseClick += new System.Windows.Forms.MouseEventHandler(this.m_pnlSlider_MouseClick);
            this.m_pnlSlider.MouseMove += new System.Windows.Forms.MouseEventHandler(this.m_pnlSlider_MouseMove);
            this.m_pnlSlider.MouseUp += new System.Windows.Forms.MouseEventHandler(this.m_pnlSlider_MouseUp);
            // 
            // NorvevikRandomRangeSlider
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Turquoise;
            this.Controls.Add(this.m_lblCurrentValue);
            this.Controls.Add(this.m_pnlSlider);
            this.Controls.Add(this.m_lblSliderName);
            this.DoubleBuffered = true;
            this.MinimumSize = new System.Drawing.Size(100, 40);
            this.Name = "NorvevikRandomRangeSlider";
            this.Size = new System.Drawing.Size(524, 193);
            this.Load += new System.EventHandler(this.NorvevikRandomRangeSlider_Load);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.NorvevikRandomRangeSlider_PreviewKeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Label m_lblSliderName;
        private Panel m_pnlSlider;
        private Label m_lblCurrentValue;
    }
}
