using System;
using System.Drawing;

namespace cylerel.Controls
{
	/// <summary>
	/// Helper class for the Spectral Bands control
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// creates the disabled (grayed) image of the image given in parameter.
		/// </summary>
		/// <returns>The newly generated image</returns>
		public static Bitmap GetDisabledPicture(Bitmap Image)
		{
			// First greys the image, then scales it by 0.5 and adds 0.2. White becomes 0.7 and
			// black becomes 0.2, so all tones are squeezed into a narrow band.
			if (Image == null) throw new ArgumentNullException("Image");
			Image = Utils.GrayScale(Image);
			Image = Utils.AdjustBrightnessAndContrast(Image, 0.2f, 0.5f);
			return Image;
		}


		private static Bitmap GrayScale(Bitmap Image)
		{
			if (Image == null) throw new ArgumentNullException("Image");
			//Create a new ColorMatrix
			ColorMatrix GrayScaleMatrix = new ColorMatrix();

			//Set the property values of the ColorMatrix to values for a GrayScale effect
			GrayScaleMatrix.Matrix = new float[][]
			{
			new float[] {0.3f, 0.3f, 0.3f, 0.0f, 0.0f},
			new float[] {0.59f, 0.59f, 0.59f, 0.0f, 0.0f},
			new float[] {0.11f, 0.11f, 0.11f, 0.0f, 0.0f},
			new float[] {0.00f, 0.00f, 0.00f, 1.0f, 0.0f},
			new float[] {0.00f, 0.00f, 0.00f, 0.0f, 1.0f}
			};

			// The weights 0.3 + 0.59 + 0.11 sum to 1, so white stays white and each pixel gets the
			// same value in all three channels.
			return GrayScaleMatrix.Apply(Image);
		}


		private static Bitmap AdjustBrightnessAndContrast(Bitmap Image,float brightness, float contrast)
		{
			if (Image == null) throw new ArgumentNullException("Image");
			//Create an Imaging Colormatrix
			ColorMatrix ColorMatrixInstance = new ColorMatrix();
			//Set the properties of the ColorMatrixInstance to values for a BrightnessAndContrast effect
			ColorMatrixInstance.Matrix = new float[][]{
			new float[] {contrast, 0, 0, 0, 0},
			new float[] {0, contrast, 0, 0, 0},
			new float[] {0, 0, contrast, 0, 0},
			new float[] {0, 0, 0, contrast, 0},
			new float[] {brightness,brightness,brightness, 0, 1}};


			// Alpha is scaled by contrast too, so with 0.5 an opaque pixel becomes half
			// transparent. Brightness is added only to the colour channels.
			return ColorMatrixInstance.Apply(Image);
		}
	}
}
