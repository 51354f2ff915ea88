/*
 * A read-only drop-down that lists colour palettes, drawing each item as a gradient strip followed
 * by its name. Each item is a PaletteInfo that pairs a name with a Palette built from a Palettes
 * enum value. The selection properties cast items to PaletteInfo, so every item added must be of
 * that type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace cylerel.Controls
{
	public class PalettePicker : ComboBox
	{
		#region PaletteInfo class
		public class PaletteInfo
		{
			private string			m_text = null;
			private Palette			m_palette = null;

			public string Text			{ get { return m_text; } set { m_text = value; } }
			public Palette Palette	   { get { return m_palette; } set { m_palette = value; } }

			public PaletteInfo(string text, Palette palette)
			{
				Text			= text;
				this.Palette	= palette;
			}
		}
		#endregion

		private System.ComponentModel.IContainer components = null;

		#region Construction

		public PalettePicker()
		{
			InitializeComponent();
			DropDownStyle		= ComboBoxStyle.DropDownList;
			DrawMode			= DrawMode.OwnerDrawFixed;
			DrawItem			+= new DrawItemEventHandler(OnDrawItem);
		}

		#endregion

		#region Methods

		public void AddPalettes()
		{
			Items.Clear();

			// GetNames and GetValues return matching orders, so index i pairs each name with its
			// own value.
			string[] names	= Enum.GetNames(typeof(Palettes));		
			Array	values	= Enum.GetValues(typeof(Palettes));		

			for(int i=0; i<names.Length; i++)
			{
				Items.Add(new PaletteInfo(names[i], new Palette((Palettes)values.GetValue(i))));
			}
		}

		public void AddPalette(string paletteName)
		{
			// Enum.Parse is case-sensitive here and throws an ArgumentException for a name that is
			// not in Palettes.
			Palettes palette = (Palettes)Enum.Parse(typeof(Palettes), paletteName);
			Items.Add(new PaletteInfo(paletteName, new Palette(palette)));
		}
		#endregion

		#region Overrides

		protected void OnDrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index >= 0)
			{
				PaletteInfo info = (PaletteInfo)Items[e.Index];
			
				e.DrawBackground();
				Rectangle	rect = new Rectangle();

				rect.X		= e.Bounds.X + 2;
				rect.Y		= e.Bounds.Y + 2;
				rect.Width	= 36;
				rect.Height	= e.Bounds.Height - 5;

				// The palette is sampled once per pixel column from 0 to 1; with a width of 36,
				// column i uses i/35, so column 0 gets 0, column 7 gets 0.2 and column 35 gets 1.
				for (int i=0;i<rect.Width;i++)
				{
					
					e.Graphics.DrawLine(new Pen(info.Palette.GetColor((float)i / (float)(rect.Width - 1))), 
										new PointF(rect.X + i, rect.Y), 
										new PointF(rect.X + i, rect.Y + rect.Height));
				}
				e.Graphics.DrawRectangle(SystemPens.WindowText, rect);
	            
				Brush myBrush;

				if ((e.State & DrawItemState.Selected) != 0)
					myBrush = SystemBrushes.HighlightText;
				else
					myBrush = SystemBrushes.WindowText;

				// The vertical offset centres one line of text in the item, for example (20 - 13)
				// / 2 = 3 pixels for a 20-pixel item and a 13-pixel font.
				e.Graphics.DrawString(info.Text, 
					this.Font, 
					myBrush, 
					e.Bounds.X + rect.X + rect.Width + 2, 
					e.Bounds.Y + (e.Bounds.Height - this.Font.Height) / 2 );

				// Shifted the rendering of the focus rectangle to after the rendering of rest 
				// of items to keep it out of path of any drawn text.
				if ((e.State & DrawItemState.NoFocusRect) == 0)
					e.DrawFocusRectangle();
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// Null when nothing is selected; an item that is not a PaletteInfo raises
		/// InvalidCastException.
		/// </summary>
		public new PaletteInfo SelectedItem 
		{
			get
			{
				return (PaletteInfo)base.SelectedItem;
			}

			set
			{
				base.SelectedItem = value;
			}
		}
		/// <summary>
		/// The getter returns the selected item's name, or an empty string when nothing is
		/// selected. The setter selects the first item with that exact name and leaves the
		/// selection unchanged if none matches.
		/// </summary>
		public string SelectedText
		{
			get
			{
				if (SelectedIndex >= 0)
					return SelectedItem.Text;

				return String.Empty;
			}
			set
			{
				for (int i=0;i<Items.Count;i++)
				{
					if (((PaletteInfo)Items[i]).Text == value)
					{
						SelectedIndex = i;
						return;
					}
				}
			}
		}
		/// <summary>
		/// The getter returns null when nothing is selected. The setter selects the first item
		/// whose Palette compares equal with == and leaves the selection unchanged if none matches.
		/// </summary>
		public Palette SelectedValue
		{
			get
			{
				if (SelectedIndex >= 0)
					return SelectedItem.Palette;
				
				return null;
			}
			set
			{
				for (int i=0;i<Items.Count;i++)
				{
					if (((PaletteInfo)Items[i]).Palette == value)
					{
						SelectedIndex = i;
						return;
					}
				}
			}
		}
		#endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.SuspendLayout();
            this.BackColor = System.Drawing.Color.White;			
			this.Name = "PalettePicker";
			this.Size = new System.Drawing.Size(216, 123);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
