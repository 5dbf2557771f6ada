using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using EVSANO.DotAlert.Native;
using System.Runtime.InteropServices;

namespace EVSANO.DotAlert
{
	#region DotAlert Popup Window Class
	/// <summary>
	/// DotAlert Popup Window Class
	/// </summary>
	internal sealed class IMPOPForm : Form
	{
		#region Field Members

		#region Public Properties Member Variables
		/// <summary>
		/// Message
		/// </summary>
		internal string Message;
		/// <summary>
		/// TitleMessage
		/// </summary>
		internal string TitleMessage;
		/// <summary>
		/// WaitTime
		/// </summary>
		internal int WaitTime = 0;
		/// <summary>
		/// MsgBC1
		/// </summary>
		internal Color MsgBC1;
		/// <summary>
		/// MsgBC2
		/// </summary>
		internal Color MsgBC2;
		/// <summary>
		/// TitleBC1
		/// </summary>
		internal Color TitleBC1;
		/// <summary>
		/// TitleBC2
		/// </summary>
		internal Color TitleBC2;
		/// <summary>
		/// MsgFont
		/// </summary>
		internal Font MsgFont;
		/// <summary>
		/// TitleFond
		/// </summary>
		internal Font TitleFont;
		/// <summary>
		/// MsgForeColor
		/// </summary>
		internal Color MsgForeColor;
		/// <summary>
		/// TitleForeColor
		/// </summary>
		internal Color TitleForeColor;
		/// <summary>
		/// MsgImage
		/// </summary>
		internal Image MsgImage = null;
		/// <summary>
		/// TitleImage
		/// </summary>
		internal Image TitleImage = null;
		/// <summary>
		/// MsgImageAlign
		/// </summary>
		internal ImageAlignment MsgImageAlign = ImageAlignment.Left;
		/// <summary>
		/// TitleImageAlign
		/// </summary>
		internal ImageAlignment TitleImageAlign = ImageAlignment.Left;
		/// <summary>
		/// MsgGradientDir
		/// </summary>
		internal System.Drawing.Drawing2D.LinearGradientMode MsgGradientDir = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
		/// <summary>
		/// TitleGradientDir
		/// </summary>
		internal System.Drawing.Drawing2D.LinearGradientMode TitleGradientDir = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
		/// <summary>
		/// BorderColor
		/// </summary>
		internal Color BorderColor = Color.Black;
		/// <summary>
		/// BorderStyle
		/// </summary>
		internal Border3DStyle BorderStyle = Border3DStyle.Flat;
		/// <summary>
		/// close_down
		/// </summary>
		internal Image close_down;
		/// <summary>
		/// close_up
		/// </summary>
		internal Image close_up;
		/// <summary>
		/// CloseButton
		/// </summary>
		internal bool CloseButton = false;
		/// <summary>
		/// IsVisible
		/// </summary>
		internal bool IsVisible = false;
		/// <summary>
		/// IsTopMost
		/// </summary>
		internal bool IsTopMost = false;
		/// <summary>
		/// IMFormList
		/// </summary>
		internal ArrayList IMFormList;
		/// <summary>
		/// RegionHandler1
		/// </summary>
		internal RegionHandler RHandler = new RegionHandler();
		#endregion

		#region Private Member Variables
		/// <summary>
		/// DesktopRec is the working area, which excludes the taskbar, and ScreenBounds is the
		/// whole screen. The popup starts below the screen and slides up until its bottom meets
		/// DesktopRec.Bottom.
		/// </summary>
		private Rectangle DesktopRec;
		private Rectangle ScreenBounds;
		private System.Windows.Forms.Timer WaitTimer;
		private System.Windows.Forms.Timer FadeInTimer;
		private System.Windows.Forms.Timer FadeOutTimer;

		private float FadeCounter = 0f;
		private int WaitCount = 0;
		private bool FirstPaint = true;
		private object _titleKey = null;
		private object _msgKey = null;

		#endregion

		#endregion

		#region Constructor
		/// <summary>
		/// IMPOPForm constructor
		/// </summary>
		internal IMPOPForm()
		{				

			// Double buffering avoids flicker while the form is repainted on every slide and fade
			// tick.
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			
			// add Form Level timer
			WaitTimer = new System.Windows.Forms.Timer();
			FadeOutTimer = new System.Windows.Forms.Timer();
			FadeInTimer = new System.Windows.Forms.Timer();

			this.FadeInTimer.Enabled = false;
			// Fade-in ticks every 8 ms and fade-out every 12 ms. The wait timer ticks once a
			// second, so WaitTime is counted in seconds.
			this.FadeInTimer.Interval = 8;
			this.WaitTimer.Enabled = false;
			this.WaitTimer.Interval = 1000;
			this.FadeOutTimer.Enabled = false;
			this.FadeOutTimer.Interval = 12;
			
			// add event process for timer
			this.FadeInTimer.Tick += new System.EventHandler(this.FadeInTimer_Tick);
			this.FadeOutTimer.Tick += new System.EventHandler(this.FadeOutTimer_Tick);
			this.WaitTimer.Tick += new System.EventHandler(this.WaitTimer_Tick);
			
			// Set Popup form style
			DesktopRec = Screen.GetWorkingArea(this);
			ScreenBounds = Screen.GetBounds(this);

			this.FormBorderStyle = FormBorderStyle.None;
			this.ShowInTaskbar = false;
			// Opacity starts at 0 so nothing shows until the fade-in raises it.
			this.Opacity = 0;

			// The close images are embedded resources located relative to this type's namespace,
			// so the resource names must match exactly.
			close_down = new Bitmap(typeof(IMPOPForm), "images.down_close.gif");
			close_up = new Bitmap(typeof(IMPOPForm), "images.up_close.gif");

			// Fade In
			this.FadeInTimer.Start();
		}

		/// <summary>
		/// Form Dispose
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing ) {

			// The timers and the close images are disposed, and so are the hit-test regions.
			if( disposing ) {
				
				close_down.Dispose();
				close_up.Dispose();
				if(this.WaitTimer != null) {
					this.WaitTimer.Dispose();
				}
				if(this.FadeOutTimer != null) {
					this.FadeOutTimer.Dispose();
				}
				if(this.FadeInTimer != null) {
					this.FadeInTimer.Dispose();
				}
				
				RHandler.Clear();
			}

			base.Dispose( disposing );
		}
		#endregion

		#region Popup Messenger Method
		/// <summary>
		/// Message Key
		/// </summary>
		internal object MsgKey
		{
			get { return _msgKey; }
			set { _msgKey = value; }
		}
		/// <summary>
		/// Title Key
		/// </summary>
		internal object TitleKey
		{
			get {return _titleKey;}
			set {_titleKey = value;}
		}
		/// <summary>
		/// MousePointer Hover
		/// </summary>
		internal void MHover()
		{
			// Hovering freezes the popup: the countdown and any fade-out stop, opacity returns to
			// full, and WaitCount is reset so the full WaitTime restarts on leave.
			WaitTimer.Enabled = false;
			FadeOutTimer.Enabled = false;
			this.Opacity = 1;
			this.FadeCounter = 1f;
			this.WaitCount = 0;
		}
		/// <summary>
		/// MousePointer Leave
		/// </summary>
		internal void MLeave()
		{
			// A WaitTime of 0 means the popup never closes by itself.
			if(WaitTime!=0)
			{
				WaitTimer.Enabled = true;
			}
		}
		/// <summary>
		/// Show Popup Message
		/// </summary>
		internal void ShowMessage() {
			int topMostConst;
			if(IsTopMost) {
				topMostConst = EVSANO.DotAlert.Native.Win32.HWND_TOPMOST;
			}else{
				topMostConst = EVSANO.DotAlert.Native.Win32.HWND_NOTOPMOST;
			}
			// Places the popup at the right edge of the working area, just below the screen
			// bottom. 0x0001 keeps the current size, and SWP_NOACTIVATE keeps focus in the user's
			// window.
			EVSANO.DotAlert.Native.Win32.SetWindowPos(this.Handle.ToInt32(), topMostConst, DesktopRec.Width - this.Width, ScreenBounds.Bottom, 0, 0, 0x0001|EVSANO.DotAlert.Native.Win32.SWP_NOACTIVATE|EVSANO.DotAlert.Native.Win32.SWP_SHOWWINDOW);
			this.FadeInTimer.Enabled = true;
		}
		/// <summary>
		/// Popup Message Close
		/// </summary>
		/// <param name="fade">fade out</param>
		internal void Close(bool fade)
		{
			// Close(false) calls the base Close directly, so it skips the fade and the IMFormList
			// removal and restacking that the fade-out path does.
			if(fade) {
				this.FadeOutTimer.Enabled = true;
			} else {
				this.Close();
			}
		}
		/// <summary>
		/// Internal only Method, to check whether a point is known to in out the control.
		/// </summary>
		/// <param name="x">X position to check</param>
		/// <param name="y">Y position to check</param>
		/// <param name="ctlName">out param, to hold the control name if found</param>
		/// <returns>if control is found</returns>
		internal bool Inbound(int x, int y, out string ctlName) {
			// The title region contains the button region, and Hashtable order is not defined, so
			// a point on the button may be reported as "title". Use InboundControl to test a
			// specific area.
			return RHandler.InBounds(x, y, out ctlName);
		}

		/// <summary>
		/// Internal only Method, to check whether a point is known to the control.
		/// </summary>
		/// <param name="x">X position to check</param>
		/// <param name="y">Y position to check</param>
		/// <param name="ctlName">The control name to check</param>
		/// <returns>if control is located at this position.</returns>
		internal bool InboundControl(int x, int y, string ctlName) {
			return RHandler.InBoundControl(x, y, ctlName);	
		}

		#endregion
		#region User Interface Control Event Handlers

		#region Timer Tick Event Hanlder
		/// <summary>
		/// WaitTimer Tick Event Hanlder
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="e">EventArgs</param>
		private void WaitTimer_Tick(object sender, System.EventArgs e) {
			// Counts elapsed seconds. Once WaitCount reaches WaitTime, the fade-out begins.
			this.WaitCount++;
			if(this.WaitTime <= this.WaitCount) {
				WaitTimer.Enabled = false;
				FadeOutTimer.Enabled = true;
			}
		}
		/// <summary>
		/// FadeInTimer Tick Event Handler
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="e">EventArgs</param>
		private void FadeInTimer_Tick(object sender, System.EventArgs e) {
			float step;

			// Each step is a quarter of the remaining distance, in integer division, so the slide
			// eases out. For example, a popup 80 px below the working-area bottom moves 20 px.
			if((base.Bottom-DesktopRec.Bottom) > 0) {
				step = (base.Bottom-DesktopRec.Bottom)/4;
			} else {
				step = 1;
			}

			// Within 5 px it moves 1 px per tick, so it lands exactly on DesktopRec.Bottom, which
			// the equality stop test below requires.
			if ((base.Bottom-DesktopRec.Bottom) > 5) {
				base.Top -= System.Convert.ToInt32(step);
			} else { 
				base.Top -= 1; 
			} 

			// Opacity rises as the step shrinks: a step of 20 gives 0.0325 and a step of 1 gives
			// 0.65.
			base.Opacity = 0.65f/step;


			//다른 form들도 같이 올리자..
			lock(this.IMFormList.SyncRoot)
			{
				// The other stacked popups move up by the same step so they stay above this one;
				// within 5 px that step is the 1 px this popup moves.
				foreach (Form f in this.IMFormList)
				{
					if(!f.Equals(this))
					{
						f.Top -=  Math.Max(System.Convert.ToInt32(step), 1);
					}
				}
			}
			//모두 올라갔으면 종료
			if(DesktopRec.Bottom == base.Bottom) {
				// The popup has arrived, so the countdown starts only for a positive WaitTime.
				// FadeCounter is set to 1 so a later fade-out starts from full.
				FadeInTimer.Enabled = false;
				if(this.WaitTime > 0) {
					WaitTimer.Enabled = true;
				}
				this.FadeCounter = 1f;
				this.IsVisible = true;
			}
		}
		/// <summary>
		/// FadeOutTimer Tick Event Handler
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="e">EventArgs</param>
		private void FadeOutTimer_Tick(object sender, System.EventArgs e) {
			// Fade Out 
			FadeCounter -= 0.08f;
			// Dropping 0.08 every 12 ms goes from 1 to below 0 in 13 ticks, about 150 ms.
			this.Opacity = FadeCounter;
			if(FadeCounter < 0f) {
				FadeOutTimer.Enabled = false;
				this.IsVisible = false;
				lock(this.IMFormList.SyncRoot)
				{
					// This popup is removed before the loop so it is not shifted itself. Popups
					// above it drop by its height less 2 px.
					this.IMFormList.Remove(this);
					foreach(Form f in this.IMFormList)
					{
						if(f.Top < base.Top) f.Top += (base.Height-2);
					}
				}

				// Closes through the base class, not Close(bool).
				base.Close();
			}
		}
		#endregion

		#endregion

		#region Paint Event

		/// <summary>
		/// Form Paint
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {
			//이 Control의 BackgroundImage가 지정되어 있지 않으면 White로 밑색칠한다.
			if(this.BackgroundImage == null)
				e.Graphics.Clear(Color.White);
			
			// Layout is measured and the hit regions are re-registered on every paint, so hit
			// tests follow the last painted layout.
			this.MessagePaint(e.Graphics);

			if(this.CloseButton) {
				// At paint time the button is drawn in the disabled look; the Pushed and Normal
				// images are drawn only when a caller passes those states.
				this.DrawButton(e.Graphics, ButtonState.Inactive);
			}
		}
		/// <summary>
		/// Internal method draws X button in title area of idpopupform
		/// </summary>
		/// <param name="g">Graphics</param>
		/// <param name="buttonState">Button State</param>
		internal void DrawButton(Graphics g, ButtonState buttonState) {
			// The close button is drawn only when a title exists.
			if(TitleMessage == null ) return;
			if(buttonState == ButtonState.Pushed) {
				g.DrawImage(close_down, base.Width-18, 3, 14, 14);
			} else if (buttonState == ButtonState.Normal) {
				g.DrawImage(close_up, base.Width-18, 3, 14, 14);
			} else {
				ControlPaint.DrawImageDisabled(g, close_down, base.Width-18, 3, Color.Transparent);
			}
			// The "button" region sits inside the "title" region.
			RHandler.Add(new Region(new Rectangle(base.Width-18, 3, 14, 14)), "button");
		}
		/// <summary>
		/// Internal method draws message area and title area
		/// </summary>
		/// <param name="g">Graphics</param>
		private void MessagePaint(Graphics g) {
			try {
				// Message and Title String ForeColor Set
				SolidBrush mfb = new SolidBrush(this.MsgForeColor);
				SolidBrush tfb = new SolidBrush(this.TitleForeColor);

				// StringFormat And Default Setting..
				int maxHeight = 0;
				int maxWidth = 0;
				// Text is wrapped at 300 px wide, within a 700 px tall layout box.
				SizeF layoutArea = new SizeF(0f, 700f);
				// This changes the shared GenericTypographic instance for the whole process.
				// Drawing here uses the fresh default sf.
				StringFormat.GenericTypographic.Alignment = StringAlignment.Near;
				StringFormat.GenericTypographic.LineAlignment = StringAlignment.Center;
				StringFormat sf = new StringFormat();

				// Draw Title String
				if(TitleMessage != null) {
					int chFit, lnFit;
					Rectangle ImageRec = new Rectangle(0, 0, 0, 0);
					SizeF mSize = g.MeasureString(TitleMessage, TitleFont);

					//Title Image Size check
					if(TitleImage != null) {
						ImageRec.Width = TitleImage.Width + 4;
						ImageRec.Height = TitleImage.Height;
					}

					if(mSize.Width > 300f) {
						//Max Width 300
						layoutArea.Width = 300f;
					} else {
						// Example: a 120 px title with a 16 px image gives 120 + 10 + 20 = 150,
						// and a close button adds 16 for 166.
						layoutArea.Width = (mSize.Width + 10f + ImageRec.Width);
					}

					if(this.CloseButton) {
						layoutArea.Width += 16f;
					}
					maxWidth = System.Convert.ToInt32(layoutArea.Width);

					SizeF tSize = g.MeasureString(TitleMessage, TitleFont, layoutArea, sf, out chFit, out lnFit);
					// Title height is the taller of the image and the text, plus 5 px.
					if(ImageRec.Height > tSize.Height) {
						maxHeight = ImageRec.Height+5;
					}else{
						maxHeight = System.Convert.ToInt32(tSize.Height + 5);
					}
					if(this.BackgroundImage == null) {
						DrawGradient(g, this.TitleBC1, this.TitleBC2, this.TitleGradientDir, new Rectangle(0, 0, base.Width, maxHeight));
					}
					if(TitleImage != null) {
						if(TitleImageAlign == ImageAlignment.Left) {
							g.DrawImage(TitleImage, 4, 3, TitleImage.Width, TitleImage.Height);
							g.DrawString(TitleMessage, TitleFont, tfb, new RectangleF(4+ImageRec.Width, 2, tSize.Width, tSize.Height), sf);
							RHandler.Add(new Region(new RectangleF(0, 0, maxWidth, maxHeight)), "title");
						} else if(TitleImageAlign == ImageAlignment.Right) {
							g.DrawImage(TitleImage, base.Width-ImageRec.Width-2, 3);
							g.DrawString(TitleMessage, TitleFont, tfb, new RectangleF(2, 2, maxWidth-ImageRec.Width, tSize.Height), sf);
							RHandler.Add(new Region(new RectangleF(0, 0, maxWidth, maxHeight)), "title");
						}
					} else {
						g.DrawString(TitleMessage, TitleFont, tfb, new RectangleF(4, 2, tSize.Width, tSize.Height), sf);
						RHandler.Add(new Region(new RectangleF(0, 0, base.Width, maxHeight)), "title");
					}
				}

				//**** Draw Body Message
				if(Message != null) {
					int chFit, lnFit;
					Rectangle ImageRec = new Rectangle(0, 0, 0, 0);
					// The body is laid out below the title. titleHeight is 0 when there is no
					// title.
					int titleHeight = maxHeight;
					SizeF mSize = g.MeasureString(Message, MsgFont);
					
					//Message Image Size Check
					if(MsgImage != null) {
						ImageRec.Width = MsgImage.Width + 4;
						ImageRec.Height = MsgImage.Height;
					}
					
					// The body can only widen the layout, up to 300 px. If the title already
					// reached 300, the width is unchanged.
					if(layoutArea.Width < 300f) { // Max Width 300
						//If Width of message is bigger than 300, set width to 300.
						if(mSize.Width > 300f) {
							layoutArea.Width = 300f;
						} else if(layoutArea.Width < (mSize.Width + ImageRec.Width)) {
							layoutArea.Width = (mSize.Width + 10f + ImageRec.Width);
						}
					}
					//Title Message Width Sync
					if(maxWidth < layoutArea.Width) maxWidth = System.Convert.ToInt32(layoutArea.Width);

					SizeF bSize = g.MeasureString(Message, MsgFont, layoutArea, sf, out chFit, out lnFit);

					//Message Area Width Adjust
					if(maxWidth < System.Convert.ToInt32(bSize.Width + ImageRec.Width + 6f)) {
						maxWidth = System.Convert.ToInt32(bSize.Width + ImageRec.Width + 6f);
					}
					//Message Area Height Adjust
					if(ImageRec.Height > bSize.Height) {
						// maxHeight becomes the total height, title included.
						maxHeight = ImageRec.Height+5 + titleHeight;
					}else{
						maxHeight = System.Convert.ToInt32(bSize.Height + 5f + titleHeight);
					}
					// Gradient Draw if BackgroundImage is not specified
					if(this.BackgroundImage == null) {
						DrawGradient(g, this.MsgBC1, this.MsgBC2, this.MsgGradientDir, new Rectangle(1, titleHeight, this.Width, maxHeight-titleHeight+1));
					}

					// Message With Image
					if(MsgImage != null) {
						if(MsgImageAlign == ImageAlignment.Left) {
							g.DrawImage(MsgImage, 4, titleHeight+1, MsgImage.Width, MsgImage.Height);
							g.DrawString(Message, MsgFont, mfb, new RectangleF(4+ImageRec.Width, titleHeight+3, bSize.Width, bSize.Height), sf);
							RHandler.Add(new Region(new RectangleF(0, titleHeight, maxWidth, bSize.Height)), "body");
						} else if(MsgImageAlign == ImageAlignment.Right) {
							g.DrawImage(MsgImage, base.Width-ImageRec.Width-2, titleHeight+1, MsgImage.Width, MsgImage.Height);
							g.DrawString(Message, MsgFont, mfb, new RectangleF(2, titleHeight+3, maxWidth-ImageRec.Width, bSize.Height), sf);
							RHandler.Add(new Region(new RectangleF(0, titleHeight, maxWidth, bSize.Height)), "body");
						}
					} else {
						// Message Without Image
						g.DrawString(Message, MsgFont, mfb, new RectangleF(4, titleHeight+3, maxWidth, maxHeight), sf);
						RHandler.Add(new Region(new RectangleF(0, titleHeight, maxWidth, bSize.Height)), "body");
					}
				}
				
				// when having Flat Border Style
				if(this.BorderStyle == Border3DStyle.Flat | this.BorderStyle == Border3DStyle.Adjust){
					using(Pen pen = new Pen(this.BorderColor, 1)) g.DrawRectangle(pen, 0, 0, this.Width-1, this.Height-1);
				}else{ // when having 3D Border Style
					ControlPaint.DrawBorder3D(g, 0, 0, base.Width, base.Height, this.BorderStyle);
				}
				
				// Only the first paint sizes the window to its content, placing it one pixel below
				// the working area so the fade-in slides it up. Later paints never resize it.
				if(this.FirstPaint) {
					this.FirstPaint = false;
					EVSANO.DotAlert.Native.Win32.MoveWindow(this.Handle.ToInt32(), DesktopRec.Width - maxWidth, DesktopRec.Bottom+1, maxWidth, maxHeight, true);
				}
				mfb.Dispose();
				tfb.Dispose();
				sf.Dispose();

			} catch(Exception ex) {
				// Paint errors are written to the console and swallowed, so painting never throws.
				System.Console.WriteLine(ex.Message);
			}
		}
		/// <summary>
		/// Background Gradation
		/// </summary>
		/// <param name="g">Graphics object</param>
		/// <param name="color1">From Color</param>
		/// <param name="color2">To color</param>
		/// <param name="mode">Gradient Mode</param>
		/// <param name="rec">Rectangle</param>
		private void DrawGradient(Graphics g, Color color1, Color color2, System.Drawing.Drawing2D.LinearGradientMode mode, Rectangle rec) {
			// Equal colours use a solid fill instead of a gradient brush.
			if(color1.Equals(color2)) {
				using(SolidBrush brush = new SolidBrush(color1)) g.FillRectangle(brush, rec);
				return;
			}
			System.Drawing.Drawing2D.LinearGradientBrush aBrush = 
				new System.Drawing.Drawing2D.LinearGradientBrush(rec, color1, color2, mode);
			g.FillRectangle(aBrush, rec);
			aBrush.Dispose();
		}

		#endregion
	}

	#endregion
}
