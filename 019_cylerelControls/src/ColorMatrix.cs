/*
 * Recolours a bitmap through a GDI+ colour matrix: the caller stores a jagged float array in
 * Matrix, and Apply draws the source pixel for pixel into a new bitmap of the same size with that
 * matrix applied.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;


namespace cylerel.Controls
{
	public class ColorMatrix
	{
		private float[][] m_matrix;

		public ColorMatrix()
		{
		}

		public virtual float[][] Matrix 
		{
			get=>m_matrix; 
			set=>m_matrix = value;
		}

		public virtual Bitmap Apply(Bitmap OriginalImage)
		{
			if(OriginalImage==null )
				throw new ArgumentNullException  ("OriginalImage");
                  
			// The source bitmap is left as it was; the caller owns the returned copy.
			Bitmap b = new Bitmap(OriginalImage.Width, OriginalImage.Height);

			using(Graphics g = Graphics.FromImage(b))
			{
				System.Drawing.Imaging.ColorMatrix m = new System.Drawing.Imaging.ColorMatrix(Matrix);
				using(ImageAttributes ia = new ImageAttributes())
				{
					ia.SetColorMatrix (m);
					g.DrawImage(OriginalImage, new Rectangle(0, 0, OriginalImage.Width, OriginalImage.Height), 0, 0, OriginalImage.Width, OriginalImage.Height, GraphicsUnit.Pixel, ia);
				}
			}
			return b;
		}
	}
}
