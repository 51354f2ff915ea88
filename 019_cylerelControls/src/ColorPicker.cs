using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;

namespace cylerel.Controls
{
	/// <summary>
	/// Combo box that lists named colors and draws each item with a swatch of its color to the left
	/// of the name.
	/// </summary>
	public class ColorPicker : ComboBox
	{
        private System.ComponentModel.IContainer components = null;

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
            this.BackColor = System.Drawing.Color.White;
            this.Name = "ColorPicker";
            this.Size = new System.Drawing.Size(216, 123);
            this.ResumeLayout(false);
        }

        
        #region Public Types
	    public enum ColorType
		{
			All,
			System,
			Normal
		}

		public class ColorInfo
		{
			private string text;
			public string Text
			{
				get {return text;}
				set {text=value;}
			}

			private Color color;
			public Color Color
			{
				get {return color;}
				set {color=value;}
			}
			
			public ColorInfo(string text,Color color)
			{
				Text=text;
				Color=color;
			}
		}
		#endregion

		#region constructor and initialization

		public ColorPicker()
		{
			InitializeComponent();
			// A drop-down list keeps the user to listed names, and owner drawing makes the control
			// raise DrawItem for every item, which is what paints the swatches.
			this.DropDownStyle=ComboBoxStyle.DropDownList;
			this.DrawMode=DrawMode.OwnerDrawFixed;
			this.DrawItem+=new DrawItemEventHandler(OnDrawItem);
		}

		/// <summary>
		/// Replaces all items. System gives only the SystemColors property names, Normal gives
		/// KnownColor names minus those, and All gives every KnownColor name. Each name is turned
		/// back into a Color through Color.FromName.
		/// </summary>
		public void AddColors(ColorType colorType)
		{
			Items.Clear();
			List<string> standardColorNames=new List<string>();
			
			//fill the combobox with all standard color names from the KnownColors enumeration
			standardColorNames.AddRange(Enum.GetNames(typeof(KnownColor)));

			//if System colors are desired, clear list and fill with System Colors
			if(colorType==ColorType.System)
			{
				List<string> systemColorNames=new List<string>();
				foreach(System.Reflection.PropertyInfo pi in typeof(SystemColors).GetProperties())
				{
					//add the System color name to the list
					systemColorNames.Add(pi.Name);
				}
				
				//sort the list by name of color alphabetically
				systemColorNames.Sort(new SystemColorComparer());
				// System names are sorted alphabetically and never go through the hue comparer.
				standardColorNames=systemColorNames;
			}
			else
			{
				//if just normal colors are wanted, remove the system colors from the list
				if(colorType==ColorType.Normal)
				{
					// Remove drops only the first match and ignores any name that isn't in the
					// list, so SystemColors properties without a KnownColor entry pass through
					// harmlessly.
					foreach(System.Reflection.PropertyInfo pi in typeof(SystemColors).GetProperties())
					{
						//remove the System color name from the list
						standardColorNames.Remove(pi.Name);
					}
				}

				//sort the list by: alpha, hue, saturation, brightness
				//NOTE: As we use the standard color names that are returned by the KnownColor enumeration
				//      all these colors are opaque. The sort by alpha will become usuable when custom colors 
				//      with a transparency can be picked by the user and also should be added to the combobox.
				standardColorNames.Sort(new StandardColorComparer());
			}

			//add sorted list of the names to the combo box
			for(int i=0;i<standardColorNames.Count;i++)
			{
				Items.Add(new ColorInfo(standardColorNames[i],Color.FromName(standardColorNames[i])));
			}		
		}
		#endregion
		
		#region event handlers
		/// <summary>
		/// A negative index arrives when there is no item to paint, such as an empty list, so
		/// nothing is drawn then.
		/// </summary>
		protected void OnDrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index>=0)
			{
				// Get the current item and cast it to ColorInfo instance
				ColorInfo ci=(ColorInfo)Items[e.Index];

				// Draw the default background
				e.DrawBackground();

				// the bounds for the rectangle that represents the sample are based
				// off of the bounds that are passed in and are calculated to look attractive
				// with the text as well.
				Rectangle sampleRect=new Rectangle();
				sampleRect.X=e.Bounds.X+2;
				sampleRect.Y=e.Bounds.Y+2;
				sampleRect.Width=18;
				// The swatch is 18 pixels wide, inset by 2, and its height is 5 less than the item
				// height, so the outline drawn next stays inside the item bounds.
				sampleRect.Height=e.Bounds.Height-5;

				//fill rect with sample color on left side of combobox
				e.Graphics.FillRectangle(new SolidBrush(ci.Color),sampleRect); 
				e.Graphics.DrawRectangle(SystemPens.WindowText,sampleRect);

				Brush textcolor;
				//when item is selected, draw string with system color highlight text
				if((e.State & DrawItemState.Selected)!=0)
					textcolor=SystemBrushes.HighlightText;
				else
					textcolor=SystemBrushes.WindowText;

				//draw text right of sample rectangle with appropriate color
				e.Graphics.DrawString(ci.Text,
					this.Font,
					textcolor,
					new PointF(e.Bounds.X+sampleRect.X+sampleRect.Width+2,e.Bounds.Y+(e.Bounds.Height-Font.Height)/2));

				// draw the focus rectangle unless it is suppressed for this item
				if((e.State & DrawItemState.NoFocusRect)==0)
					e.DrawFocusRectangle();
			}
		}

        
		#endregion
        
		#region Public Properties
       
        /// <summary>
        /// Hides the base property so callers get a ColorInfo directly. Every item added by
        /// AddColors is a ColorInfo, and any other item type would make the cast throw.
        /// </summary>
        public new ColorInfo SelectedItem
        {
            get { return (ColorInfo)base.SelectedItem; }
            set { base.SelectedItem = value; }
        }
        
        /// <summary>
        /// This hides ComboBox.SelectedText, which normally refers to edit-box text. Here it means
        /// the name of the selected color.
        /// </summary>
        public string SelectedText
        {
            get
            {
                //if there is a selected item return its text, else return String.Empty
                return (this.SelectedIndex >= 0) ?
                        this.SelectedItem.Text :
                        string.Empty;
            }
            // If no item has the given name, the current selection is left unchanged.
            set
            {
                //find first item that holds specified text, select this index
                for (int index = 0; index < this.Items.Count; index++)
                {
                    if (((ColorInfo)this.Items[index]).Text == value)
                    {
                        this.SelectedIndex = index;
                        return;
                    }
                }
            }
        }
        
        /// <summary>
        /// With nothing selected this returns White, so callers cannot tell "no selection" apart
        /// from White being selected.
        /// </summary>
        public Color SelectedValue
        {
            get
            {
                //if there is a selected item return its color, else return Color.White
                return (this.SelectedIndex >= 0) ?
                        this.SelectedItem.Color :
                        Color.White;
            }
            set
            {
                //find first item that matches specified color, select this index
                for (int index = 0; index < this.Items.Count; index++)
                {
                    // Color equality also compares the name and known-color state, so an ARGB-only
                    // color with the same channels as a named one will not match.
                    if (((ColorInfo)this.Items[index]).Color == value)
                    {
                        this.SelectedIndex = index;
                        return;
                    }
                }
            }
        }

		#endregion

        #region Private comparator classes

        // Comparer class that sorts colors in ascending order by Alpha, Hue, Saturation, then Brightness
        private class StandardColorComparer : IComparer<string>
        {
        	public StandardColorComparer() {}


            /// <summary>
            /// The order is ascending alpha, then hue, then saturation, then brightness. Colors
            /// that tie on all four compare as 0, so their relative order after List.Sort is
            /// unspecified.
            /// </summary>
            public int Compare(string name1, string name2)
            {
                // this call to Color.FromName() is relatively resource intensive
                Color color1 = Color.FromName(name1);
                Color color2 = Color.FromName(name2);
                int result;

                // do alpha comparison first, as it may help us avoid making all the other comparisons
                if (color1.A < color2.A)
                    return -1;
                else if (color1.A > color2.A)
                    return 1;
                // do hue comparison
                else if ((result = ((float)color1.GetHue()).CompareTo((float)color2.GetHue())) != 0)
                    return result;
                // do saturation comparison
                else if ((result = ((float)color1.GetSaturation()).CompareTo((float)color2.GetSaturation())) != 0)
                    return result;
                // do brightness comparison
                else if ((result = ((float)color1.GetBrightness()).CompareTo((float)color2.GetBrightness())) != 0)
                    return result;
                // if all comparisons produce a match, return 0
                else
                    return 0;
            }
        }

        // sorts the system color names in ascending order using a normal string comparison
        private class SystemColorComparer : IComparer<string>
        {
            public int Compare(string name1, string name2)
            {
                // Case-sensitive, culture-invariant ordering, so the sorted list comes out the
                // same on every machine locale.
                return String.Compare(name1, name2, false, CultureInfo.InvariantCulture);
            }
        }
        
        #endregion
	}
}
