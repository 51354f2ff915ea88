/*
 * Tests the cylerel display controls and pickers by drawing them to bitmaps and probing pixel
 * colours at places derived from the data. Draw parents a control on a new form and captures it,
 * Raise calls protected On... handlers through reflection in place of window messages, Tone builds
 * test signals at an 8000 Hz rate and Near compares colours with a tolerance. Renderer classes are
 * also called directly on a Graphics made from a bitmap, without a control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using cylerel;
using cylerel.Controls;
using cylerel.DSP;
using cylerel.Files;
using Xunit;
using BandCalculation = cylerel.Controls.SpectralBandsDisplayParameters.SpectralBandsAnalysisSettings.BandCalculation;

namespace cylerel.Controls.Tests
{
	/// <summary>
	/// Each control is put on a form, given data and drawn with DrawToBitmap (run under Xvfb).
	/// </summary>
	public class ControlsTests
	{
		/// <summary>
		/// At 8000 Hz the Nyquist frequency is 4000 Hz, which the spectrogram and band tests rely
		/// on.
		/// </summary>
		const float SampleRate = 8000;

		/// <summary>
		/// Drawing the same control again moves it onto a fresh form, which lets a test repaint one
		/// control at another size.
		/// </summary>
		static Bitmap Draw(Control control, int width, int height)
		{
			Form form = new Form();
			control.Bounds = new Rectangle(0, 0, width, height);
			form.Controls.Add(control);
			Bitmap bitmap = new Bitmap(width, height);
			control.DrawToBitmap(bitmap, new Rectangle(0, 0, width, height));
			return bitmap;
		}

		/// <summary>Calls a protected On... method, as the control's window would.</summary>
		static void Raise(Control control, string method, EventArgs e)
		{
			control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { e.GetType() }, null)
				.Invoke(control, new object[] { e });
		}

		/// <summary>Silence, then a sine of the given frequency, amplitude 0.9.</summary>
		static float[] Tone(int length, int silence, float frequency)
		{
			// Samples before silence stay zero; the sine's phase counts from sample 0, so
			// Tone(4000, 2000, 500) gives a quarter second of silence then a quarter second at 16
			// samples per cycle.
			float[] data = new float[length];
			for (int i = silence; i < length; i++)
				data[i] = 0.9f * (float)Math.Sin(2 * Math.PI * frequency * i / SampleRate);
			return data;
		}

		static bool Near(Color c, Color expected, int tolerance = 40)
		{
			// Alpha is ignored; each of red, green and blue must be within tolerance, so 0 demands
			// an exact match and 90 allows for smoothed edges.
			return Math.Abs(c.R - expected.R) <= tolerance && Math.Abs(c.G - expected.G) <= tolerance && Math.Abs(c.B - expected.B) <= tolerance;
		}

		[Fact]
		public void SignalDisplay_DrawsTheWaveformWhereTheSignalIsWithItsRegionAndMarker()
		{
			SignalDisplay display = new SignalDisplay();
			display.Signals = new[] { new Signal(Tone(4000, 2000, 500), SampleRate) };
			display.FillingMode = SignalDisplayParameters.FillingMode.Solid;
			display.SignalColor1 = display.EdgeColor = Color.Blue;
			display.BackgroundColor1 = display.BackgroundColor2 = Color.White;
			display.RegionParameters.SignalColor1 = Color.Lime;
			display.RegionParameters.BackColor1 = display.RegionParameters.BackColor2 = Color.Yellow;
			display.RegionParameters.DisplayLabel = false;
			display.Regions = new List<Segment<object>> { new Segment<object>(3000, 3999, "region", null) };
			display.MarkerParameters.DisplayLabel = false;
			display.Markers = new List<Segment<float>> { new Segment<float>(1000, 1000, "marker", 0) };

			// At 400 pixels each column covers 10 of the 4000 samples: the tone begins at x 200,
			// the region spans x 300 to 399 and the marker at sample 1000 falls on x 100.
			Bitmap b = Draw(display, 400, 100);

			Assert.True(Near(b.GetPixel(50, 20), Color.White));		// silence: background above the axis
			Assert.True(Near(b.GetPixel(250, 20), Color.Blue, 90));	// the tone fills the rows up to 0.9
			Assert.True(Near(b.GetPixel(350, 20), Color.Lime, 90));	// inside the region, in the region's colour
			Assert.True(Near(b.GetPixel(350, 1), Color.Yellow));		// region background above the peaks
			// The marker is found as a column whose red exceeds green by over 100, on either side
			// of the x 100 boundary.
			Assert.Contains(new[] { 99, 100 }, x => b.GetPixel(x, 20).R - b.GetPixel(x, 20).G > 100);	// the marker line at sample 1000

			// Narrower, the 400 peaks kept from the first paint are drawn two to a pixel, and the
			// region still starts at sample 3000, three quarters across.
			b = Draw(display, 200, 100);
			// Columns 100 to 149 hold tone outside the region, so none may show the region colour.
			Assert.DoesNotContain(Enumerable.Range(100, 50), x => Near(b.GetPixel(x, 20), Color.Lime, 90));
			Assert.Contains(Enumerable.Range(151, 49), x => Near(b.GetPixel(x, 20), Color.Lime, 90));
		}

		/// <summary>Columns where the wave (blue) reaches row 20 of 100, above 0.6.</summary>
		static int WaveColumns(Bitmap b)
		{
			return Enumerable.Range(0, b.Width).Count(x => Near(b.GetPixel(x, 20), Color.Blue, 90));
		}

		[Fact]
		public void SignalDisplay_ShowsTheRangeSetAndANewSignalWhole()
		{
			SignalDisplay display = new SignalDisplay();
			display.FillingMode = SignalDisplayParameters.FillingMode.Solid;
			display.SignalColor1 = display.EdgeColor = Color.Blue;
			display.BackgroundColor1 = display.BackgroundColor2 = Color.White;
			display.Signals = new[] { new Signal(Tone(8000, 4000, 500), SampleRate) };
			// The tone fills the second half of 8000 samples, so about 200 of 400 columns show it.
			Assert.InRange(WaveColumns(Draw(display, 400, 100)), 195, 205);

			display.DisplayStartOffset = 0;
			display.DisplayEndOffset = 3000;	// silence only
			Assert.Equal(0, WaveColumns(Draw(display, 400, 100)));

			display.Signals = new[] { new Signal(Tone(4000, 2000, 500), SampleRate) };
			// Had the 0 to 3000 range been kept, the tone from sample 2000 would fill about a
			// third, near 133 columns, so this range tells the two cases apart.
			Assert.InRange(WaveColumns(Draw(display, 400, 100)), 195, 205);	// whole: the tone is its second half
		}

		[Fact]
		public void SignalDisplayRenderer_DrawsThePlayheadAtItsOffset()
		{
			SignalDisplayParameters parameters = new SignalDisplayParameters();
			parameters.Signals = new[] { new Signal(Tone(8000, 0, 500), SampleRate) };
			parameters.BackColor1 = parameters.BackColor2 = Color.White;
			parameters.PlayheadDisplayParameters = new PlayheadDisplayParameters { PlayheadOffset = 4000 };
			Rectangle rc = new Rectangle(0, 0, 400, 100);
			// Offset 4000 of 8000 samples puts the playhead half way, at x 199 or 200.
			Bitmap b = SignalDisplayRenderer.Render(Graphics.FromImage(new Bitmap(400, 100)), ref rc, ref parameters);
			Assert.Contains(new[] { 199, 200 }, x => b.GetPixel(x, 2).R - b.GetPixel(x, 2).G > 100);
		}

		[Fact]
		public void SpectrogramDisplay_ShowsTheToneRowAndZoomsOnTheMouseWheel()
		{
			SpectrogramDisplay display = new SpectrogramDisplay();
			display.ColorPalette = new Palette(Palettes.BlackAndWhite);
			Raise(display, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 100, 50, 360));	// no spectrogram yet: nothing to zoom
			// 2000 Hz is half way up to the Nyquist frequency (4000 Hz).
			display.Spectrogram = new Spectrogram(Tone(16384, 0, 2000), 256, 128, Window.WindowType.Hanning, SampleRate);
			int frames = display.Spectrogram.Frames.Length;

			Bitmap b = Draw(display, 200, 100);
			// The brightest row of the middle column is found by sorting on negated brightness;
			// the 2000 Hz tone should land near row 50 of 100.
			int brightest = Enumerable.Range(0, 100).OrderBy(y => -b.GetPixel(100, y).GetBrightness()).First();
			Assert.InRange(brightest, 46, 52);
			Assert.True(b.GetPixel(100, brightest).GetBrightness() > 0.8f);
			Assert.True(b.GetPixel(100, 10).GetBrightness() < 0.2f);
			Assert.True(b.GetPixel(100, 90).GetBrightness() < 0.2f);

			Raise(display, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 100, 50, 360));
			// A wheel delta of 360 at the control's centre narrows both the frame and the
			// frequency range, and the visible frames stay centred within two frames of the
			// middle.
			Assert.True(display.MaxFrame - display.MinFrame < frames);
			Assert.True(display.MinFreq > 0 && display.MaxFreq < SampleRate / 2);
			Assert.InRange(display.MinFrame + (display.MaxFrame - display.MinFrame) / 2, frames / 2 - 2, frames / 2 + 2);
		}

		[Fact]
		public void SpectrogramDisplayRenderer_DrawsASpectrogramBelow44100HzWithTheDefaultFrequencyRange()
		{
			// The default range runs up to 22050 Hz, past this spectrogram's highest bin (4000 Hz).
			SpectrogramDisplayParameters parameters = new SpectrogramDisplayParameters();
			parameters.Spectrogram = new Spectrogram(Tone(16384, 0, 2000), 256, 128, Window.WindowType.Hanning, SampleRate);
			// MaxFrame is set by hand to the frame count, so every frame is drawn.
			parameters.MaxFrame = parameters.Spectrogram.Frames.Length;
			Rectangle rc = new Rectangle(0, 0, 200, 100);
			Assert.NotNull(SpectrogramDisplayRenderer.Render(Graphics.FromImage(new Bitmap(200, 100)), ref rc, ref parameters, 1));
		}

		[Fact]
		public void SpectrogramDisplay_InWaterfallModeTakesAMouseMove()
		{
			SpectrogramDisplay display = new SpectrogramDisplay();
			display.Mode = SpectrogramDisplayParameters.Mode.Waterfall;
			display.Spectrogram = new Spectrogram(Tone(16384, 0, 2000), 256, 128, Window.WindowType.Hanning, SampleRate);
			Draw(display, 200, 100);
			// The control reads the pointer itself; near the top it reads the highest bins.
			Cursor.Position = display.PointToScreen(new Point(100, 10));
			// Confirms the pointer maps to (100, 10) in client coordinates before the move is
			// raised; the test passes if the handler does not throw.
			Assert.Equal(new Point(100, 10), display.PointToClient(Cursor.Position));
			Raise(display, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 100, 10, 0));
		}

		[Fact]
		public void Displays_LoadAWaveFileDroppedOnThem()
		{
			string path = Path.Combine(Path.GetTempPath(), "cylerel.Controls.Tests.dropped.wav");
			Assert.Equal(Result.Success, new WaveFile(new Signal(Tone(4000, 0, 500), SampleRate)).Write(path, 16));
			DragEventArgs drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { path }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);

			SignalDisplay signal = new SignalDisplay { AcceptDroppedFiles = true };
			SpectrogramDisplay spectrogram = new SpectrogramDisplay { AcceptDroppedFiles = true };
			SpectralBandsDisplay bands = new SpectralBandsDisplay { AcceptDroppedFiles = true };
			foreach (Control control in new Control[] { signal, spectrogram, bands })
				Raise(control, "OnDragDrop", drop);
			// The file is deleted once all three controls have taken the drop, so the checks below
			// read data the controls kept.
			File.Delete(path);

			Assert.Equal(4000u, signal.Signals[0].Length);
			Assert.Equal(SampleRate, spectrogram.Spectrogram.SampleRate);
			Assert.Equal(4000u, bands.Signal.Length);
		}

		[Fact]
		public void SpectralBandsDisplay_RaisesTheBandOfTheTone()
		{
			SpectralBandsDisplay display = new SpectralBandsDisplay();
			display.BandFillingMode = SpectralBandsDisplayParameters.FillingMode.Solid;
			display.BandColor = Color.Blue;
			display.BackgroundColor1 = display.BackgroundColor2 = Color.White;
			float tone = 1000;
			display.Signal = new Signal(Tone(8192, 0, tone), SampleRate);

			Bitmap b = Draw(display, 400, 100);

			// The eight bands are equally wide; the tone's band is the first whose upper edge is at or above it.
			float[] edges = Converter.GetERBFrequencies(0, SampleRate / 2, 8);
			int band = Array.FindIndex(edges, f => f >= tone);
			// Each band is 383 / 8, about 47.9 pixels, from x 8; x0 is the middle of the tone's
			// band, for example 8 + (int)(2.5 × 47.875) = 127 for band 2, and x7 is the middle of
			// the last band, or of the first when the tone is in the last.
			int x0 = 8 + (int)((band + 0.5f) * 383 / 8), x7 = 8 + (int)((band == 7 ? 0.5f : 7.5f) * 383 / 8);
			// At row 5, near the top, the tone's band must be filled and the chosen other band
			// left white.
			Assert.True(Near(b.GetPixel(x0, 5), Color.Blue));
			Assert.True(Near(b.GetPixel(x7, 5), Color.White));
		}

		[Fact]
		public void SpectralBandsDisplay_PeakModeTakesTheLargestBinOfEachBand()
		{
			// Two bands of 250 Hz bins split near 754 Hz: bins 0-3 and 4-16, with one bin of 1 in each.
			Spectrum spectrum = new Spectrum(16) { SampleRate = SampleRate };
			spectrum.Magnitudes[1] = spectrum.Magnitudes[8] = 1;
			foreach (var mode in new[] { BandCalculation.Peak, BandCalculation.Average })
			{
				SpectralBandsDisplay display = new SpectralBandsDisplay();
				display.BandFillingMode = SpectralBandsDisplayParameters.FillingMode.Solid;
				display.BandColor = Color.Blue;
				display.BackgroundColor1 = display.BackgroundColor2 = Color.White;
				display.AnalysisSettings.NumBands = 2;
				display.AnalysisSettings.BandCalculationMode = mode;
				display.Spectrum = spectrum;

				Bitmap b = Draw(display, 400, 100);
				Assert.True(Near(b.GetPixel(100, 5), Color.Blue));	// the narrow band is full in both modes
				// In Average mode the right band's single 1 is shared over 13 bins, about 0.077,
				// and stays short of row 5; Peak keeps the 1 and fills it.
				Assert.Equal(mode == BandCalculation.Peak, Near(b.GetPixel(300, 5), Color.Blue));
			}
		}

		[Fact]
		public void CepstrogramDisplay_DrawsTheCoefficientsAndKeepsThemOnRepaint()
		{
			CepstrogramDisplay display = new CepstrogramDisplay();
			display.ColorPalette = CepstrogramDisplayParameters.Palette.WhiteOnBlack;
			display.Cepstrogram = new Cepstrogram(Tone(8192, 4096, 700), 512, 13, 100, 3900, 2, 512, Window.WindowType.Hanning, SampleRate);

			// The same display is drawn twice, so the second bitmap shows what a repaint keeps.
			foreach (Bitmap b in new[] { Draw(display, 160, 130), Draw(display, 160, 130) })
			{
				HashSet<int> shades = new HashSet<int>();
				// Sampling every 5 pixels gives a 32 by 26 grid; more than 5 distinct colours
				// means the coefficients were drawn, not a blank field.
				for (int x = 0; x < 160; x += 5)
					for (int y = 0; y < 130; y += 5)
						shades.Add(b.GetPixel(x, y).ToArgb());
				Assert.True(shades.Count > 5);
			}
		}

		[Fact]
		public void FeaturesRadar_FillsTheValuesShapeAndRefusesMismatchedLists()
		{
			FeaturesRadar radar = new FeaturesRadar();
			radar.FillColor = Color.Blue;
			radar.FillTransparency = 1.0f;
			radar.DisplayCircles = false;
			radar.FeatureNames = new List<string> { "up", "right", "down", "left" };
			radar.FeatureValues = new List<float> { 1.0f, 0.1f, 1.0f, 0.1f };

			// Radius 80 around (100, 100): the shape reaches far up and down but not sideways.
			Bitmap b = Draw(radar, 200, 200);
			Assert.True(Near(b.GetPixel(100, 40), Color.Blue));
			// Value 1 reaches 80 pixels up to y 20, so (100, 40) is inside; value 0.1 reaches only
			// about 8 pixels left, to x 92, so (40, 90) is outside.
			Assert.True(Near(b.GetPixel(40, 90), Color.White));

			FeaturesRadarParameters parameters = new FeaturesRadarParameters();
			parameters.FeatureNames = new List<string> { "a", "b", "c" };
			parameters.FeatureValues = new List<float> { 0.5f, 0.5f };
			Rectangle rc = new Rectangle(0, 0, 50, 50);
			// Three names against two values make the renderer return null instead of a bitmap.
			Assert.Null(FeaturesRadarRenderer.Render(Graphics.FromImage(b), ref rc, ref parameters));
		}

		/// <summary>Draws one item of an owner-drawn combo box the way the list does.</summary>
		static Bitmap DrawItem(ComboBox box, int index)
		{
			Draw(box, 200, 20);
			Bitmap b = new Bitmap(200, 20);
			using (Graphics g = Graphics.FromImage(b))
				Raise(box, "OnDrawItem", new DrawItemEventArgs(g, box.Font, new Rectangle(0, 0, 200, 20), index, DrawItemState.None, Color.Black, Color.White));
			return b;
		}

		[Fact]
		public void Pickers_ListAndSelectColoursAndPalettesAndDrawTheirSwatches()
		{
			ColorPicker colors = new ColorPicker();
			colors.AddColors(ColorPicker.ColorType.Normal);
			// The Normal list leaves out the Window system colour.
			Assert.DoesNotContain(colors.Items.Cast<ColorPicker.ColorInfo>(), c => c.Text == "Window");
			colors.SelectedText = "Red";
			Assert.Equal(Color.Red.ToArgb(), colors.SelectedValue.ToArgb());
			Assert.True(Near(DrawItem(colors, colors.SelectedIndex).GetPixel(8, 10), Color.Red, 0));

			PalettePicker palettes = new PalettePicker();
			palettes.AddPalettes();
			Assert.Equal(Enum.GetNames(typeof(Palettes)).Length, palettes.Items.Count);
			palettes.SelectedText = "BlackAndWhite";
			Assert.Equal((int)Palettes.BlackAndWhite, palettes.SelectedValue.PaletteIndex);
			Bitmap b = DrawItem(palettes, palettes.SelectedIndex);
			Assert.True(b.GetPixel(4, 10).GetBrightness() < 0.2f);	// swatch runs from black ...
			Assert.True(b.GetPixel(36, 10).GetBrightness() > 0.8f);	// ... to white
		}

		[Fact]
		public void Groupbox_PaintsItsSectionAndCheckboxShowsAndTogglesItsState()
		{
			cylerelGroupbox group = new cylerelGroupbox();
			group.ColorSection = Color.Navy;
			cylerelCheckbox check = new cylerelCheckbox();
			check.Location = new Point(10, 30);
			group.Controls.Add(check);

			Bitmap b = Draw(group, 150, 80);
			// The section colour fills (100, 60) exactly, and the checkbox inside takes it as its
			// back colour.
			Assert.True(Near(b.GetPixel(100, 60), Color.Navy, 0));
			Assert.Equal(Color.Navy, check.BackColor);

			// Each state draws its own image of the list (the placeholders differ in colour).
			HashSet<int> states = new HashSet<int>();
			// Clicks toggle Checked only when CheckEnabled is set; in the disabled pass the test
			// flips Checked itself so both states are drawn there too.
			int changed = 0;
			check.CheckedChanged += (s, e) => changed++;
			foreach (bool enabled in new[] { true, false })
			{
				check.CheckEnabled = enabled;
				for (int i = 0; i < 2; i++)
				{
					// Bounds are reset each pass so every capture is the same 60 by 20 frame,
					// probed at (5, 9).
					check.Bounds = new Rectangle(0, 0, 60, 20);
					Bitmap cb = new Bitmap(60, 20);
					check.DrawToBitmap(cb, new Rectangle(0, 0, 60, 20));
					states.Add(cb.GetPixel(5, 9).ToArgb());
					bool before = check.Checked;
					Raise(check, "OnClick", EventArgs.Empty);
					Assert.Equal(enabled ? !before : before, check.Checked);
					if (!enabled) check.Checked = !check.Checked;
				}
			}
			// Four shades means enabled and disabled each drew a checked and an unchecked image; a
			// count of two means CheckedChanged fired for the two enabled clicks and not for the
			// two direct assignments.
			Assert.Equal(4, states.Count);
			Assert.Equal(2, changed);
		}

		static Bitmap Plain(Color color, int size = 8)
		{
			Bitmap b = new Bitmap(size, size);
			using (Graphics g = Graphics.FromImage(b))
				g.Clear(color);
			return b;
		}

		[Fact]
		public void PictureBox_DrawsItsImageZoomed()
		{
			cylerelPictureBox box = new cylerelPictureBox();
			box.Image = Plain(Color.Blue, 20);
			// Zoom 3 draws the 20 pixel image 60 pixels wide, so (55, 55) falls inside it and (65,
			// 65) outside.
			box.Zoom = 3;

			Bitmap b = Draw(box, 100, 100);
			Assert.True(Near(b.GetPixel(55, 55), Color.Blue));
			Assert.False(Near(b.GetPixel(65, 65), Color.Blue));
		}

		[Fact]
		public void PictureButton_ShowsThePushedImageWhilePressedAndIgnoresClicksWhenDisabled()
		{
			cylerelPictureButton button = new cylerelPictureButton();
			button.Images.Images.Add(Plain(Color.Red));		// normal
			button.Images.Images.Add(Plain(Color.Lime));	// pushed
			button.Images.Images.Add(Plain(Color.Gray));	// disabled

			Assert.True(Near(Draw(button, 8, 8).GetPixel(4, 4), Color.Red));
			Raise(button, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 4, 4, 0));
			Assert.True(Near(Draw(button, 8, 8).GetPixel(4, 4), Color.Lime));
			Raise(button, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 4, 4, 0));
			Assert.Equal(cylerelPictureButton.ImageTypes.Normal, button.ImageType);

			// Disabled, the button draws its third image and a press does not switch it to the
			// pushed one.
			button.Enabled = false;
			Raise(button, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 4, 4, 0));
			Assert.True(Near(Draw(button, 8, 8).GetPixel(4, 4), Color.Gray));
		}
	}
}
