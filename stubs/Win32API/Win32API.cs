// Stand-in for Windows' user32/gdi32 layered-window calls (GetDC, CreateCompatibleDC,
// SelectObject, UpdateLayeredWindow ...), which do not exist under Mono. Device contexts are plain
// handles that remember the bitmap selected into them; UpdateLayeredWindow presents that bitmap as
// the window's picture (its BackgroundImage), so the window shows each frame the program draws.
// A layered window updated that way shows the frame alone, not its child windows; under Mono the
// window's labels would still paint over the frame, so UpdateLayeredWindow hides them (they keep
// their text, font and place, which the program reads to draw them into the frame).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public static class Win32API
{
	public const byte AC_SRC_OVER = 0x00;
	public const byte AC_SRC_ALPHA = 0x01;
	public const int ULW_ALPHA = 0x02;

	[StructLayout(LayoutKind.Sequential)]
	public struct Win32Point
	{
		public int x;
		public int y;
		public Win32Point(int x, int y) { this.x = x; this.y = y; }
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct Win32Size
	{
		public int cx;
		public int cy;
		public Win32Size(int cx, int cy) { this.cx = cx; this.cy = cy; }
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct BLENDCUNCTION
	{
		public byte BlendOp;
		public byte BlendFlags;
		public byte SourceConstantAlpha;
		public byte AlphaFormat;
	}

	// Device context handle -> the object (bitmap handle) selected into it.
	private static readonly Dictionary<IntPtr, IntPtr> s_selected = new Dictionary<IntPtr, IntPtr>();
	private static long s_nextHandle = 0x1000;

	private static IntPtr NewDC()
	{
		lock (s_selected)
		{
			var dc = new IntPtr(++s_nextHandle);
			s_selected[dc] = IntPtr.Zero;
			return dc;
		}
	}

	public static IntPtr GetDC(IntPtr hWnd) { return NewDC(); }

	public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
	{
		lock (s_selected) return s_selected.Remove(hDC) ? 1 : 0;
	}

	public static IntPtr CreateCompatibleDC(IntPtr hDC) { return NewDC(); }

	public static bool DeleteDC(IntPtr hdc)
	{
		lock (s_selected) return s_selected.Remove(hdc);
	}

	public static IntPtr SelectObject(IntPtr hDC, IntPtr hObject)
	{
		lock (s_selected)
		{
			IntPtr previous;
			s_selected.TryGetValue(hDC, out previous);
			s_selected[hDC] = hObject;
			return previous;
		}
	}

	/// <summary>
	/// Under Mono a bitmap handle from Bitmap.GetHbitmap is a libgdiplus image, freed as one.
	/// </summary>
	public static bool DeleteObject(IntPtr hObject)
	{
		if (hObject == IntPtr.Zero) return false;
		return GdipDisposeImage(hObject) == 0;
	}

	[DllImport("gdiplus")]
	private static extern int GdipDisposeImage(IntPtr image);

	/// <summary>
	/// Shows the bitmap selected into hdcSrc as the picture of the window hwnd.
	/// </summary>
	public static bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref Win32Point pptDst, ref Win32Size psize, IntPtr hdcSrc, ref Win32Point pprSrc, int crKey, ref BLENDCUNCTION pblend, int dwFlags)
	{
		IntPtr hBitmap;
		lock (s_selected)
		{
			if (!s_selected.TryGetValue(hdcSrc, out hBitmap) || hBitmap == IntPtr.Zero) return false;
		}
		var window = Control.FromHandle(hwnd);
		if (window == null) return false;
		Image frame = Image.FromHbitmap(hBitmap);
		Image old = window.BackgroundImage;
		window.BackgroundImage = frame;
		if (old != null) old.Dispose();
		HideLabels(window);
		return true;
	}

	private static void HideLabels(Control parent)
	{
		foreach (Control child in parent.Controls)
		{
			if (child is Label) child.Visible = false;
			else HideLabels(child);
		}
	}
}
