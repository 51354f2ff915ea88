/*
 * Image button that shows one entry of its ImageList picked by ImageType, whose enum order is also
 * the image index: Normal 0, Pushed 1, Disabled 2, Armed 3, ArmedPushed 4. Mouse down and up move
 * between these states; with exactly three images it acts as a push button, with more it toggles
 * through an armed state. Disabling shows image 2 and blocks left-button messages.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

namespace cylerel.Controls
{
	public class cylerelPictureButton : UserControl
	{
		#region Fields
		private System.ComponentModel.IContainer components = null;
		private ImageList m_imageList = new ImageList();
		private ImageTypes m_imageType = ImageTypes.Normal;
		private bool m_bEnabled = true;
		#endregion

		public cylerelPictureButton()
		{
			InitializeComponent();
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
		}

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
			this.SuspendLayout();
			// 
			// cylerelPictureButton
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "cylerelPictureButton";
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.cylerelPictureButton_MouseDown);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.cylerelPictureButton_MouseUp);
			this.ResumeLayout(false);
		}

		#region Properties

		public ImageList Images
		{
			get { return m_imageList; }
			set { m_imageList = value; }
		}

		public ImageTypes ImageType
		{
			get { return m_imageType; }
			set 
			{
				// Choosing Disabled also clears the enabled flag, but choosing another type does
				// not set it again; Refresh repaints at once.
				m_imageType = value; 
				Debug.WriteLine(m_imageType.ToString());
				if(m_imageType == ImageTypes.Disabled)
					m_bEnabled = false;
				Refresh();
			}
		}

		public bool Enabled
		{
			get { return m_bEnabled; }
			set
			{
				m_bEnabled = value;
				if(m_bEnabled)
				{
					// Re-enabling restores Normal only when the button is showing Disabled; other
					// states are kept.
					if(ImageType == ImageTypes.Disabled)
						ImageType = ImageTypes.Normal;
				}
				else
					ImageType = ImageTypes.Disabled;
			}
		}

		#endregion

		#region Events

		public enum ImageTypes
		{
			Normal, 
			Pushed, 
			Disabled, 
			Armed, 
			ArmedPushed,
		}

		#endregion

		#region Methodes

		[EditorBrowsable]
		protected override void OnPaint(PaintEventArgs e)
		{
			// With fewer than three images nothing is drawn at all.
			if (m_imageList.Images.Count < 3)
				return;
			Rectangle r = new Rectangle(0, 0, Width, Height);
			e.Graphics.DrawImage(m_imageList.Images[(int)m_imageType], 0, 0);
		}

		#region Private

		private void cylerelPictureButton_MouseDown(object sender, MouseEventArgs e)
		{
			if(m_bEnabled)
			{
				if(ImageType == ImageTypes.Normal)
					ImageType = ImageTypes.Pushed;
				else if(ImageType == ImageTypes.Armed)
					ImageType = ImageTypes.ArmedPushed;
			}
		}

		private void cylerelPictureButton_MouseUp(object sender, MouseEventArgs e)
		{
			if(m_bEnabled)
			{
				// Stateless button
				if(m_imageList.Images.Count == 3)
					ImageType = ImageTypes.Normal;
				else
				{
					// Toggle cycle: from Normal, press gives Pushed and release gives Armed; from
					// Armed, press gives ArmedPushed and release gives Normal.
					if(ImageType == ImageTypes.Pushed)
						ImageType = ImageTypes.Armed;
					else
						ImageType = ImageTypes.Normal;
				}
			}
		}

		/// <summary>
		/// To change the behavior of the control. In this case, if you disable the control (it is shown Disabled),
		/// then a click is no longer managed.
		/// </summary>
		/// <param name="m"></param>
		protected override void WndProc(ref Message m)
		{
			int WM_LBUTTONDOWN = 0x0201;
			int WM_LBUTTONUP = 0x0202;
			int WM_LBUTTONDBLCLK = 0x0203;

			// While disabled, left-button down, up and double-click messages are dropped before
			// the base class sees them, so the mouse handlers never run.
			if ((m.Msg == WM_LBUTTONDOWN || m.Msg == WM_LBUTTONUP || m.Msg == WM_LBUTTONDBLCLK) && m_bEnabled == false)
			{
			}
			else
				base.WndProc(ref m);
		}

		#endregion
		#endregion

	}
}
