/*
 * A custom-drawn check box: a user control that paints one of four images from an image list at a
 * fixed point and shows its caption in a child label. Clicking toggles the checked flag, repaints
 * and raises CheckedChanged, but only while CheckEnabled is true. Setting Checked in code repaints
 * without raising the event. The paint handler picks the image and the label color from
 * CheckEnabled and Checked, so each property setter calls Invalidate to refresh the drawing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace cylerel.Controls
{
	public class cylerelCheckbox : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The member order must match the image list indices 0–3 named in InitializeComponent,
		/// because the paint handler casts these values to int to pick an image.
		/// </summary>
		private enum CheckBoxImage { Unchecked, Checked, UncheckedDisabled, CheckedDisabled };

		private static Point m_imagePoint = new Point(0, 4);
		private static Point m_textPoint = new Point(16, 3);
		private static Brush m_brushEnabled = new SolidBrush(Color.Silver);
		private static Brush m_brushDisabled = new SolidBrush(Color.DarkGray);
		
		private bool m_bChecked = false;
		private bool m_bCheckEnabled = true;
		private string m_text = "";
		
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList m_imageList;
		private Label m_label;

		[Category("cylerelCheckBox")]
		[Description("If the button is checked or not.")]
		public bool Checked 
		{
			get { return m_bChecked; }
			set
			{
				m_bChecked = value;
				Invalidate();
			}
		}

		[Category("cylerelCheckBox")]
		[Description("If the button is enabled or not (takes precedence over the UserControl Enabled property).")]
		public bool CheckEnabled
		{
			get { return m_bCheckEnabled; }
			set
			{
				m_bCheckEnabled = value;
				Invalidate();
			}
		}

		[
		Bindable(true), 
		EditorBrowsable(EditorBrowsableState.Always), 
		Browsable(true), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public override string Text
		{
			get { return m_text; }
			// Writes both the backing field and the label so the shown caption and Text stay in
			// step; the getter reads the field, not the label.
			set { m_label.Text = m_text = value; }
		}
		public event EventHandler CheckedChanged;
		
		public cylerelCheckbox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// Added both to eliminate flicker.
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
		}
		
		private void cylerelCheckbox_Click(object sender, System.EventArgs e)
		{
			// Clicks do nothing while CheckEnabled is false, whatever the base Enabled property
			// says.
			if (CheckEnabled)
			{
				m_bChecked = !m_bChecked;
				Invalidate();
				
				HandleCheckedChanged(this, null);
			}
		}

		private void HandleCheckedChanged(object sender, EventArgs e)
		{
			// The incoming args are dropped, so subscribers always receive EventArgs.Empty, even
			// though the click handler passes null.
			OnCheckedChanged(EventArgs.Empty);
		}

		protected virtual void OnCheckedChanged(EventArgs e)
		{
			// Copying the delegate to a local before the null check means a handler removed
			// between the check and the call cannot cause a null invocation.
			EventHandler handler = CheckedChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void cylerelCheckbox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Low;

			// The label's background is reset to the control's BackColor on each paint, so a
			// BackColor change reaches the label at the next repaint.
			m_label.BackColor = BackColor;

			if (CheckEnabled)
			{
				m_label.ForeColor = Color.Silver;
				// For example, CheckEnabled true with Checked true draws image 1, while
				// CheckEnabled false with Checked true takes the other branch and draws image 3.
				if(m_bChecked)
					e.Graphics.DrawImage(m_imageList.Images[(int) CheckBoxImage.Checked], m_imagePoint);
				else
					e.Graphics.DrawImage(m_imageList.Images[(int) CheckBoxImage.Unchecked], m_imagePoint);
			}
			else
			{
				m_label.ForeColor = Color.FromArgb(0x64, 0x64, 0x64);

				if(m_bChecked)
					e.Graphics.DrawImage(m_imageList.Images[(int) CheckBoxImage.CheckedDisabled], m_imagePoint);
				else
					e.Graphics.DrawImage(m_imageList.Images[(int) CheckBoxImage.UncheckedDisabled], m_imagePoint);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The image list was created with components as its container, so disposing components
			// also releases the images.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(cylerelCheckbox));
			this.m_imageList = new System.Windows.Forms.ImageList(this.components);
			this.m_label = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_imageList
			// 
			this.m_imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_imageList.ImageStream")));
			this.m_imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.m_imageList.Images.SetKeyName(0, "unchecked.bmp");
			this.m_imageList.Images.SetKeyName(1, "checked.bmp");
			this.m_imageList.Images.SetKeyName(2, "uncheckeddisabled.bmp");
			this.m_imageList.Images.SetKeyName(3, "checkeddisabled.bmp");
			// 
			// m_label
			// 
			this.m_label.AutoSize = true;
			this.m_label.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
			this.m_label.ForeColor = System.Drawing.Color.Silver;
			this.m_label.Location = new System.Drawing.Point(14, 3);
			this.m_label.Name = "m_label";
			this.m_label.Size = new System.Drawing.Size(35, 14);
			this.m_label.TabIndex = 0;
			this.m_label.Text = "wave";
			// 
			// cylerelCheckbox
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoSize = true;
			this.Controls.Add(this.m_label);
			this.DoubleBuffered = true;
			this.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "cylerelCheckbox";
			this.Size = new System.Drawing.Size(52, 18);
			this.Click += new System.EventHandler(this.cylerelCheckbox_Click);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.cylerelCheckbox_Paint);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
