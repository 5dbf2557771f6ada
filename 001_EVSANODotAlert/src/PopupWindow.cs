using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EVSANO.DotAlert;
using EVSANO.DotAlert.Native;
using System.ComponentModel;
using EVSANO.DotAlert.License;

namespace EVSANO.DotAlert
{
	/// <summary>
	/// Provides a way to display alerts to users.
	/// </summary>
	[ToolboxItem(true)]
	[ComVisible(false)]
	[LicenseProvider(typeof(EVSANOLicenseProvider))]
	[ToolboxBitmap(typeof(PopupWindow))]
	[DesignTimeVisible(true)]
	public class PopupWindow : Component 
	{
		//Properties
		private ArrayList IMFormList = new ArrayList();  //A list of alerts currently open.
		private string _message = null;
		private string _title = null;
		private Color _messageAreaBackColor1 = Color.White;
		private Color _messageAreaBackColor2 = Color.White;
		private Color _titleAreaBackColor1 = Color.SkyBlue;
		private Color _titleAreaBackColor2 = Color.SkyBlue;
		private int _waitTime = 0;
		private Image _msgImage = null;
		private Image _titleImage = null;
		private Image _backgroundImage = null;
		private ImageAlignment _msgImageAlignment = ImageAlignment.Left;
		private ImageAlignment _titleImageAlignment = ImageAlignment.Left;
		private LinearGradientMode _msgGradientDirection = LinearGradientMode.Vertical;
		private LinearGradientMode _titleGradientDirection = LinearGradientMode.Vertical;
		private Font _msgFont = new Font("Microsoft Sans Serif", 8.25f);
		private Font _titleFont = new Font("Microsoft Sans Serif", 8.25f);
		private Color _borderColor = Color.Black;
		private Border3DStyle _borderStyle = Border3DStyle.Flat;
		private Color _msgForeColor = Color.Black;
		private Color _titleForeColor = Color.Black;
		private bool _closeButton = false;
		private Cursor _titleCursor = Cursors.Default;
		private Cursor _msgCursor = Cursors.Default;
		private object _msgKey = null;
		private object _titleKey = null;
		private IMPOPForm IMPOP;
		private bool ForceFormClose = false;
		private System.ComponentModel.License license = null;
		private bool _topMost = false;

		//Events

		/// <summary>
		/// Occurs when the PopupWindow window is closed.
		/// </summary>
		/// <returns></returns>
		[Category("Action"),Description("Occurs when the PopupWindow window is closed.")]
		public event EventHandler Closed;

		/// <summary>
		/// Occurs when the mouse hovers over the PopupWindow window.
		/// </summary>
		/// <returns></returns>
		[Category("Mouse"),Description("Occurs when the mouse hovers over the PopupWindow window.")]
		public event EventHandler MouseHover;

		/// <summary>
		/// Occurs when the mouse enters the PopupWindow window.
		/// </summary>
		/// <returns></returns>
		[Category("Mouse"),Description("Occurs when the mouse enters the PopupWindow window.")]
		public event EventHandler MouseEnter;

		/// <summary>
		/// Occurs when the mouse leaves the PopupWindow window.
		/// </summary>
		/// <returns></returns>
		[Category("Mouse"),Description("Occurs when the mouse leaves the PopupWindow window.")]
		public event EventHandler MouseLeave;

		/// <summary>
		/// Occurs when the mouse button is released.
		/// </summary>
		/// <returns></returns>
		[Category("Mouse"),Description("Occurs when the mouse button is released.")]
		public event MouseEventHandler MouseUp;

		/// <summary>
		/// Occurs when the mouse button is pressed.
		/// </summary>
		/// <returns></returns>
		[Category("Mouse"),Description("Occurs when the mouse button is pressed.")]
		public event MouseEventHandler MouseDown;

		/// <summary>
		/// Occurs when the mouse clicks on the title area of the PopupWindow window.
		/// </summary>
		/// <returns></returns>
		[Category("Action"),Description("Occurs when the mouse clicks on the title area of the PopupWindow window.")]
		public event APEventClickEventHandler TitleClick;

		/// <summary>
		/// Occurs when the mouse clicks on the message body area of the PopupWindow window.
		/// </summary>
		/// <returns></returns>
		[Category("Action"),Description("Occurs when the mouse clicks on the message body area of the PopupWindow window.")]
		public event APEventClickEventHandler MessageClick;

		/// <summary>
		/// Occurs when the mouse clicks the PopupWindow window.
		/// </summary>
		/// <returns></returns>
		[Category("Action"),Description("Occurs when the mouse clicks the PopupWindow window.")]
		public event EventHandler Click;

		/// <summary>
		/// Occurs when the close button is clicked.
		/// </summary>
		/// <returns></returns>
		[Category("Action"),Description("Occurs when the close button is clicked.")]
		public event APEventClickEventHandler CloseButtonClick;

		/// <summary>
		/// A user defined data storage object.
		/// </summary>
		[Category("Data"), Description("User defined data storage"),Browsable(false)]
		public object MsgKey
		{
			// Copied into each form at Show time. Later changes do not affect alerts already open,
			// and it comes back in APEventClick for title or body clicks.
			set{_msgKey = value;}
			get{return _msgKey;}
		}

		/// <summary>
		/// A user defined data storage object.
		/// </summary>
		[Category("Data"), Description("User defined data storage"),Browsable(false)]
		public object TitleKey
		{
			set{_titleKey = value;}
			get{return _titleKey;}
		}

		/// <summary>
		/// Cursor to show when hoving in the message body area
		/// </summary>
		[Category("Appearance"), Description("Cursor to show when hoving in the message body area"),Browsable(true)]
		public Cursor MsgCursor
		{
			set{_msgCursor = value;}
			get{return _msgCursor;}
		}

		/// <summary>
		/// Cursor to show when hovering in the title area
		/// </summary>
		[Description("Cursor to show when hoving in the title area"), Category("Appearance"),Browsable(true)]
		public Cursor TitleCursor
		{
			set{_titleCursor = value;}
			get{return _titleCursor;}
		}

		/// <summary>
		/// Display a close button
		/// </summary>
		[Description("Display a close button"), Category("Appearance"),Browsable(true)]
		public bool CloseButton
		{
			set{_closeButton = value;}
			get{return _closeButton;}
		}

		/// <summary>
		/// Font color of message body window
		/// </summary>
		[Description("Font color of message body window"), Category("Appearance"),Browsable(true)]
		public Color MsgForeColor
		{
			set{_msgForeColor = value;}
			get{return _msgForeColor;}
		}

		/// <summary>
		/// Font color of title window
		/// </summary>
		[Description("Font color of title window"), Category("Appearance"),Browsable(true)]
		public Color TitleForeColor
		{
			set{_titleForeColor = value;}
			get{return _titleForeColor;}
		}

		/// <summary>
		/// Style of border to draw
		/// </summary>
		[Description("Style of border to draw"), Category("Appearance"),Browsable(true),DefaultValue(Border3DStyle.Flat)]
		public Border3DStyle BorderStyle
		{
			set{_borderStyle = value;}
			get{return _borderStyle;}
		}

		/// <summary>
		/// Color to use when drawing a border
		/// </summary>
		[Description("Color to use when drawing a border"), Category("Appearance"),Browsable(true)]
		public Color BorderColor
		{
			set{_borderColor = value;}
			get{return _borderColor;}
		}

		/// <summary>
		/// Background image to use, if set will not use gradient properties
		/// </summary>
		[Description("Background image to use, if set will not use gradient properties"), Category("Appearance"),Browsable(true),DefaultValue(null)]
		public Image BackgroundImage
		{
			set{_backgroundImage = value;}
			get{return _backgroundImage;}
		}

		/// <summary>
		/// Font to use for message text
		/// </summary>
		[Description("Font to use for message text"), Category("Appearance"),Browsable(true),DefaultValue("")]
		public Font MsgFont
		{
			set{_msgFont = value;}
			get{return _msgFont;}
		}

		/// <summary>
		/// Font to use for title text
		/// </summary>
		[Description("Font to use for title text"), Category("Appearance"),Browsable(true),DefaultValue("")]
		public Font TitleFont
		{
			set{_titleFont = value;}
			get{return _titleFont;}
		}

		/// <summary>
		/// Directiont to draw gradient in message body window
		/// </summary>
		[Description("Directiont to draw gradient in message body window"), Category("Appearance"),Browsable(true),DefaultValue(LinearGradientMode.Vertical)]
		public LinearGradientMode MsgGradientDirection
		{
			set{_msgGradientDirection = value;}
			get{return _msgGradientDirection;}
		}

		/// <summary>
		/// Directiont to draw gradient in title window
		/// </summary>
		[Description("Directiont to draw gradient in title window"), Category("Appearance"),Browsable(true),DefaultValue(LinearGradientMode.Vertical)]
		public LinearGradientMode TitleGradientDirection
		{
			set{_titleGradientDirection = value;}
			get{return _titleGradientDirection;}
		}

		/// <summary>
		/// Location of image within the message body window
		/// </summary>
		[Description("Location of image within the message body window"), Category("Appearance"),Browsable(true),DefaultValue(ImageAlignment.Left)]
		public ImageAlignment MsgImageAlignment
		{
			set{_msgImageAlignment = value;}
			get{return _msgImageAlignment;}
		}

		/// <summary>
		/// Location of image within the title window
		/// </summary>
		[Description("Location of image within the title window"), Category("Appearance"),Browsable(true),DefaultValue(ImageAlignment.Left)]
		public ImageAlignment TitleImageAlignment
		{
			set{_titleImageAlignment = value;}
			get{return _titleImageAlignment;}
		}

		/// <summary>
		/// Image to display in the message body
		/// </summary>
		[Description("Image to display in the message body"), Category("Appearance"),Browsable(true),DefaultValue(null)]
		public Image MsgImage
		{
			set{_msgImage = value;}
			get{return _msgImage;}
		}

		/// <summary>
		/// Image to display in the title area
		/// </summary>
		[Description("Image to display in the title area"), Category("Appearance"),Browsable(true),DefaultValue(null)]
		public Image TitleImage
		{
			set{_titleImage = value;}
			get{return _titleImage;}		
		}

		/// <summary>
		/// Time to wait in seconds before fading out.  Value of 0, infinite wait
		/// </summary>
		[Description("Time to wait in seconds before fading out.  Value of 0, infinite wait"), Category("Behavior"),Browsable(true),DefaultValue(0)]
		public int WaitTime
		{
			// Copied into the form at Show time. A value of 0 means the alert waits with no
			// timeout.
			set{_waitTime = value;}
			get{return _waitTime;}
		}

		/// <summary>
		/// Gets value indicating whether PopupWindow is visible
		/// </summary>
		[Description("Gets value indicating whether PopupWindow is visible"), Category("Behavior"),Browsable(true)]
		public bool Visible
		{
			// Reports on the newest alert only. It is false when Show has never been called.
			get{if(IMPOP == null) return false;
				return IMPOP.IsVisible;}
		}

		/// <summary>
		/// Gets value indicating whether PopupWindow will stay on top of all other windows.
		/// </summary>
		[Description("Gets value indicating whether PopupWindow will stay on top of all other windows."), Category("Behavior"),Browsable(true)]
		public bool TopMost
		{
			get{return this._topMost;}
			set{this._topMost = value;}
		}

		/// <summary>
		/// Background gradient start color for message area of window
		/// </summary>
		[Description("Background gradient start color for message area of window"), Category("Appearance"),Browsable(true),DefaultValue("")]
		public Color MsgBackColor1
		{
			get{return _messageAreaBackColor1;}
			set{_messageAreaBackColor1 = value;}
		}

		/// <summary>
		/// Background gradient ending color for message area of window
		/// </summary>
		[Description("Background gradient ending color for message area of window"), Category("Appearance"),Browsable(true),DefaultValue("")]
		public Color MsgBackColor2
		{
			get{return _messageAreaBackColor2;}
			set{_messageAreaBackColor2 = value;}
		}

		/// <summary>
		/// Background gradient starting color for title are of window
		/// </summary>
		[Description("Background gradient starting color for title area of window"), Category("Appearance"),Browsable(true)]
		public Color TitleBackColor1
		{
			get{return _titleAreaBackColor1;}
			set{_titleAreaBackColor1 = value;}
		}

		/// <summary>
		/// Background gradient ending color for title area of window
		/// </summary>
		[Description("Background gradient ending color for title area of window"), Category("Appearance"),Browsable(true)]
		public Color TitleBackColor2
		{
			get{return _titleAreaBackColor2;}
			set{_titleAreaBackColor2 = value;}
		}


		/// <summary>
		/// Message to display in the body portion of the window.
		/// </summary>
		/// <returns></returns>
		[Description("Message to display in the body portion of the window."), Category("Appearance"),Browsable(true),DefaultValue("")]
		public string Message
		{
			set{_message = value;}
			get{return _message;}
		}

		/// <summary>
		/// Message to display in the title portion of the window.
		/// </summary>
		/// <returns></returns>
		[Description("Message to display in the title portion of the window."), Category("Appearance"),Browsable(true),DefaultValue("")]
		public string TitleMessage
		{
			set{_title = value;}
			get{return _title;}
		}

		/// <summary>
		/// Validates through EVSANOLicenseProvider on construction. LicenseManager.Validate throws
		/// LicenseException when no valid license is granted. A key equal to "invalid", compared
		/// case-insensitively, only ends the constructor early, and the field defaults still apply.
		/// </summary>
		public PopupWindow()
		{
			license = LicenseManager.Validate(typeof(PopupWindow),this);
			if (license.LicenseKey.ToLower() == "invalid") return;
		}

		/// <summary>
		/// Closes the PopupWindow window.
		/// </summary>
		/// <param name="fade">True to fade away.  False to just close.</param>
		public void Close(bool fade)
		{
			if(IMPOP != null)
			{
				IMPOP.Close(fade);
				// The flag is set after Close returns. Mouse handlers check it to stop calling
				// MHover on a form that is going away.
				ForceFormClose = true;
			}
		}

		/// <summary>
		/// Shows the PopupWindow window.
		/// </summary>
		public void Show()
		{
			// IMFormList is shared with every form this component creates (see IMFormList
			// assignment below), so reads and writes to it go through its SyncRoot.
			lock(IMFormList.SyncRoot)
			{
				Int32 x = 0;
				try
				{
					// Blocks until every listed alert reports IsVisible, pumping the message loop
					// with Application.DoEvents so those forms can finish showing. Reentrant UI
					// events, including another Show, can run inside this loop while the lock is
					// held.
					for(x=0;x<IMFormList.Count;x++)  //Wait until the listed alerts are visible
					{
						while(!(IMFormList[x] as IMPOPForm).IsVisible)
						{
							Application.DoEvents();  //Process UI tasks
						}
					}
				}
				catch
				{
					// Any exception in the wait loop, including a list entry that is not an
					// IMPOPForm, becomes an ArgumentOutOfRangeException carrying the index that
					// was reached.
					throw new ArgumentOutOfRangeException("DotAlert",x,"To many windows open");
				}
			}
			// IMPOP always points at the most recent alert. Earlier alerts stay in IMFormList, but
			// Visible and Close(bool) act only on the newest one.
			IMPOP = new IMPOPForm();  //Create a new form
			Rectangle outOfView = Screen.GetBounds(IMPOP);
			// Parks the new form at the screen's far bottom-right corner with zero size before it
			// is configured and shown, so it is not seen at its default spot.
			// Screen.GetBounds(IMPOP) picks the screen that holds the form, so a multi-monitor
			// setup uses that screen's width and bottom.
			DotAlert.Native.Win32.MoveWindow(IMPOP.Handle.ToInt32(),outOfView.Width,outOfView.Bottom,0,0,false);  //Transport the window off screen
			IMPOP.MouseHover += new EventHandler(IMPOP_MouseHover);
			IMPOP.MouseEnter += new EventHandler(IMPOP_MouseEnter);
			IMPOP.MouseLeave += new EventHandler(IMPOP_MouseLeave);
			IMPOP.Click += new EventHandler(IMPOP_Click);
			IMPOP.MouseDown += new MouseEventHandler(IMPOP_MouseDown);
			IMPOP.MouseUp += new MouseEventHandler(IMPOP_MouseUp);
			IMPOP.MouseMove += new MouseEventHandler(IMPOP_MouseMove);
			IMPOP.Closed += new EventHandler(IMPOP_Closed);
			//Configure the new forms properties
			IMPOP.BorderColor = this.BorderColor;
			IMPOP.BorderStyle = this.BorderStyle;
			IMPOP.Message = this.Message;
			IMPOP.MsgBC1 = this.MsgBackColor1;
			IMPOP.MsgBC2 = this.MsgBackColor2;
			IMPOP.MsgFont = this.MsgFont;
			IMPOP.MsgForeColor = this.MsgForeColor;
			IMPOP.MsgGradientDir = this.MsgGradientDirection;
			IMPOP.MsgImage = this.MsgImage;
			IMPOP.MsgImageAlign = this.MsgImageAlignment;
			IMPOP.TitleBC1 = this.TitleBackColor1;
			IMPOP.TitleBC2 = this.TitleBackColor2;
			IMPOP.TitleFont = this.TitleFont;
			IMPOP.TitleForeColor = this.TitleForeColor;
			IMPOP.TitleGradientDir = this.TitleGradientDirection;
			IMPOP.TitleImage = this.TitleImage;
			IMPOP.TitleImageAlign = this.TitleImageAlignment;
			IMPOP.TitleMessage = this.TitleMessage;
			IMPOP.BackgroundImage = this.BackgroundImage;
			IMPOP.CloseButton = this.CloseButton;
			IMPOP.WaitTime = this.WaitTime;
			IMPOP.IsTopMost = this.TopMost;
			IMPOP.TitleKey = this._titleKey;
			IMPOP.MsgKey = this._msgKey;
			// RHandler is cleared before the form is listed and shown.
			IMPOP.RHandler.Clear();
			lock(IMFormList.SyncRoot)
			{
				IMFormList.Add(IMPOP);
				// The form gets a reference to the shared list itself, not a copy, so it sees
				// alerts added later by this component.
				IMPOP.IMFormList = IMFormList;
				
			}
			// Cleared just before showing so hover handling works for the new alert. Any close
			// path sets it again.
			ForceFormClose = false;
			IMPOP.ShowMessage();
		}

		/// <summary>
		/// Updates the close-button look and the cursor as the pointer moves. The close button is
		/// drawn Normal when hovered and Inactive otherwise.
		/// </summary>
		private void IMPOP_MouseMove(object sender,MouseEventArgs e)
		{
			IMPOPForm f = sender as IMPOPForm;
			string t = null;
			// Hover is re-armed on every move unless a close has been requested.
			if(!ForceFormClose)
				f.MHover();
			//Does the form have focus
			if(this.CloseButton)
				f.Focus();
			if(this.CloseButton)
			{
				// Over the close button the cursor goes back to default, and title/body cursor
				// handling is skipped.
				if(f.InboundControl(e.X,e.Y,"button"))
				{
					f.Cursor = Cursors.Default;
					Graphics g = f.CreateGraphics();
					f.DrawButton(g,ButtonState.Normal);
					g.Dispose();
					return;
				}
			}
			if(this.CloseButton)
			{
				Graphics g = f.CreateGraphics();
				f.DrawButton(g,ButtonState.Inactive);
				g.Dispose();
			}
			// Outside the title and body regions the cursor is left as it was.
			if(f.Inbound(e.X,e.Y,out t))
			{
				if(t == "title")
				{
					f.Cursor = this.TitleCursor;
					return;
				}
				if(t == "body")
				{
					f.Cursor = this.MsgCursor;
					return;
				}
			}
		}

		/// <summary>
		/// MouseUp is raised to subscribers before any close-button handling, so they see it even
		/// when the alert is about to close.
		/// </summary>
		private void IMPOP_MouseUp(object sender,MouseEventArgs e)
		{
			IMPOPForm f = sender as IMPOPForm;
			//Dispatch the mouseup event
			if(MouseUp != null)
				MouseUp(this,e); 
			if(this.CloseButton)
			{
				if(f.InboundControl(e.X,e.Y,"button"))
				{
					if(e.Button == MouseButtons.Left)
					{
						APEventClick et = new APEventClick();
						if(this.CloseButtonClick != null)
						{
							CloseButtonClick(this,et);
							// A CloseButtonClick handler that sets Handled keeps the alert open.
							// With no handler, a left release on the button always closes with a
							// fade.
							if(!et.Handled)
							{
								ForceFormClose = true;
								f.Close(true);
								return;
							}
						}
						else
						{
							ForceFormClose = true;
							f.Close(true);
							return;
						}
					}
				}
			}
			// Reached when the release was not a left click on the button, or a handler marked it
			// Handled. The button goes back to the Inactive look either way.
			if(this.CloseButton)
			{
				Graphics g = f.CreateGraphics();
				f.DrawButton(g,ButtonState.Inactive);
				g.Dispose();
			}
		}

		/// <summary>
		/// Clicking the title or body closes the alert with a fade unless a subscribed
		/// TitleClick/MessageClick handler sets Handled. Clicking elsewhere closes it only when
		/// there is no close button.
		/// </summary>
		private void IMPOP_MouseDown(object sender,MouseEventArgs e)
		{
			//Dispatch the mousedown event
			if(MouseDown != null)
				MouseDown(this,e);
			IMPOPForm f = sender as IMPOPForm;
			string t = null;
			if(this.CloseButton)
			{
				if(f.InboundControl(e.X,e.Y,"button"))
				{
					if(e.Button == MouseButtons.Left)
					{
						Graphics gt = f.CreateGraphics();
						f.DrawButton(gt,ButtonState.Pushed);
						gt.Dispose();
						return;
					}
				}
			}
			// The return value is ignored. If the point is in neither region, t stays null and
			// falls through to the final branch.
			f.Inbound(e.X,e.Y,out t);
			APEventClick e2 = null;
			if(t == "title")
			{
				if(TitleClick != null)  //See if there are handlers for this event.  If not force close.
				{
					// The key comes from the clicked form, captured at Show time, not from the
					// current TitleKey property.
					e2 = new APEventClick(f.TitleKey);
					TitleClick(this,e2); //Hook new event
					if(!e2.Handled && f != null)
					{
						//Force close the form down
						ForceFormClose = true;
						f.Close(true);
					}
				}
				else
				{
					//Force close the form down
					ForceFormClose = true;
					f.Close(true);
				}
			}
			else if(t == "body")
			{
				if(MessageClick != null)  //See if there are handlers for this event.  If not force close.
				{
					// The key comes from the clicked form's MsgKey as copied at Show time.
					e2 = new APEventClick(f.MsgKey);
					MessageClick(this,e2); //Hook new event
					if(!e2.Handled && f != null)
					{
						//Force close the form down
						ForceFormClose = true;
						f.Close(true);
					}
					
				}
				else
				{
					//Force close the form down
					ForceFormClose = true;
					f.Close(true);
				}
			}
			else if(this.CloseButton == false)
			{
				ForceFormClose = true;
				f.Close(true);
			}
		}

		/// <summary>
		/// Re-arms the form's hover behaviour unless a close has been requested, then raises
		/// MouseHover to subscribers.
		/// </summary>
		internal void IMPOP_MouseHover(object sender,EventArgs e)
		{
			IMPOPForm f = sender as IMPOPForm;
			if(!ForceFormClose)
				f.MHover();
			if(MouseHover != null)
				MouseHover(this,new EventArgs());
		}

		internal void IMPOP_MouseLeave(object sender,EventArgs e)
		{
			IMPOPForm f = sender as IMPOPForm;
			// MLeave always runs, even during a forced close, unlike MHover.
			f.MLeave();
			if(MouseLeave != null)
				MouseLeave(this,new EventArgs());
		}

		internal void IMPOP_MouseEnter(object sender,EventArgs e)
		{
			if(MouseEnter != null)
				MouseEnter(this,new EventArgs());
		}

		internal void IMPOP_Click(object sender,EventArgs e)
		{
			//Dispatch the click event
			if(Click != null)
				Click(this,new EventArgs());
		}

		/// <summary>
		/// Disposes the closed form before raising Closed, so subscribers must not use that form.
		/// Closed is raised once per alert, not once per component.
		/// </summary>
		internal void IMPOP_Closed(object sender,EventArgs e)
		{

			IMPOPForm f = sender as IMPOPForm;
			if (f != null)
				f.Dispose();
			//Dispatch the closed event
			if(Closed != null)
				Closed(this,new EventArgs());
		}

		[Browsable(false)]
		public delegate void APEventClickEventHandler(object sender, APEventClick e);
	}
}
