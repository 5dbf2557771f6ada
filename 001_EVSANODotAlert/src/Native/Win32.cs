using System;
using System.Drawing;
using System.Windows.Forms;

namespace EVSANO.DotAlert.Native
{
	/// <summary>
	/// The user32 window calls the alerts use, carried out through Windows Forms so that they
	/// work where there is no user32 (Mono). hWnd is the handle of a form of this process.
	/// </summary>
	internal sealed class Win32
	{
		internal const int HWND_TOPMOST = -1;
		internal const int HWND_NOTOPMOST = -2;
		internal const int SWP_NOACTIVATE = 0x0010;
		internal const int SWP_SHOWWINDOW = 0x0040;

		/// <summary>
		/// Sets the position and size of the window.
		/// </summary>
		internal static bool MoveWindow(int hWnd, int x, int y, int width, int height, bool repaint)
		{
			Control c = Control.FromHandle(new IntPtr(hWnd));
			c.SetBounds(x, y, width, height);
			if(repaint) c.Invalidate();
			return true;
		}

		/// <summary>
		/// Places the window (and sizes it unless flag 0x0001 is given), makes it topmost or not
		/// after hWndInsertAfter, and shows it when SWP_SHOWWINDOW is given. A window shown is painted
		/// at once, as Windows paints it before the next timer message: the alert's first paint
		/// sizes it before its fade-in timer ticks.
		/// </summary>
		internal static bool SetWindowPos(int hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, int flags)
		{
			Form f = (Form)Control.FromHandle(new IntPtr(hWnd));
			if((flags & 0x0001) != 0) {
				f.Location = new Point(x, y);
			} else {
				f.SetBounds(x, y, cx, cy);
			}
			f.TopMost = (hWndInsertAfter == HWND_TOPMOST);
			if((flags & SWP_SHOWWINDOW) != 0) {
				f.Show();
				f.Refresh();
			}
			return true;
		}
	}
}
