/*
 * Keeps the program's two tray icons, one showing a weather picture and one showing the
 * temperature, and redraws both from the current forecast on a timer. The constructor reads the
 * locale from the registry, publishes the instance in Me and calls InitializeContext, which builds
 * the bitmaps, icons, popup and timer and attaches the shared context menu of WeatherMainForm.Me.
 * Each timer tick runs CreateIcon, which fetches the forecast for one location, then
 * DrawWeatherIcon paints the bitmaps and ShowIcons swaps in new icon handles. A double-click or
 * "show my weather" fills the popup window with the forecast for every user location. The About,
 * Find and main forms are each kept in a field and cleared when closed, so the next click builds a
 * fresh one.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;
using EVSANO.DotAlert;
using Microsoft.Win32;

namespace SharpWeather
{
	/// <summary>
	/// The ApplicationContext object - keeps track of your message loop and when it exits.
	/// </summary>
	public class WeatherApplicationContext : System.Windows.Forms.ApplicationContext
	{
		#region Private Objects

		/// <summary>
		/// Last segment of the registry key path read in the constructor.
		/// </summary>
		private string AppName="SharpWeather";
		/// <summary>
		/// Language for 'me' object
		/// </summary>
		public string local="EN";
		/// <summary>
		/// Resource Manager for Locale
		/// </summary>
		private ResourceManager resources = new ResourceManager(typeof(WeatherApplicationContext));
		/// <summary>
		/// Owns both NotifyIcons, so disposing it removes them from the tray.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// NotifyIcon that represents the weather picture Icon
		/// </summary>
		public System.Windows.Forms.NotifyIcon WeatherNotifyIcon;
		/// <summary>
		/// NotifyIcon that represents the temperature text Icon
		/// </summary>
		public System.Windows.Forms.NotifyIcon WeatherNotifyText;
		/// <summary>
		/// Local MainForm for this application
		/// </summary>
		public WeatherMainForm mainForm;
		/// <summary>
		/// Current instance
		/// </summary>
		public static WeatherApplicationContext Me;
		/// <summary>
		/// Used only as a source of localized label texts and a font. ShowNotice replaces it on
		/// each call.
		/// </summary>
		private ucWeather tempWeather;
		private System.Windows.Forms.Timer timer;
		private Graphics gIcon;
		private Graphics gText;
		/// <summary>
		/// Current tray icons. ShowIcons frees their handles when it makes the next pair.
		/// </summary>
		private Icon iIcon;
		private Icon iText;
		/// <summary>
		/// 16x16 canvases painted through gIcon and gText. They are kept for the instance's
		/// lifetime and turned into icons by ShowIcons.
		/// </summary>
		private Bitmap bIcon;
		private Bitmap bText;
		private Icon icon;
		private Icon iconWait;
		private PopupWindow notyWindow;
		/// <summary>
		/// Last tooltip text, taken from the condition's ToString.
		/// </summary>
		private string ttText="";
		private About about;
		private Find find;
		#endregion
		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public WeatherApplicationContext()
		{
			// The locale is kept under HKCU, which any user may write. On the first run the default in
			// local ("EN") is written; after that the stored value replaces it.
			RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\weathervendor.example\\"+AppName);
			if (rk.GetValue("Localization")==null) {
				rk.SetValue("Localization",local);
			}
			else {
				// A stored value that is not a string makes this cast throw InvalidCastException.
				local = (string)rk.GetValue("Localization");
			}
			rk.Close();

			Me=this;
			InitializeContext();

		}
		#endregion

		public void ChangeCulture()
		{
		}
		private void ReloadComponents()
		{
			InitializeContext();
		}
		public void InitializeContext()
		{
			iconWait = icon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("SharpWeather.Wait.ico"));
			tempWeather=new ucWeather();
			// WeatherMainForm.Me must be non-null from here on, because the menu wiring below
			// reads it.
			mainForm = new WeatherMainForm();
			
			
			// Let's setup the resources we will use to draw the dynamic Icons
			bIcon = new Bitmap(16,16);
			gIcon = Graphics.FromImage(bIcon);
			gIcon.SmoothingMode = SmoothingMode.AntiAlias;

			bText = new Bitmap(16,16);
			gText = Graphics.FromImage(bText);
			gText.SmoothingMode = SmoothingMode.AntiAlias;

			this.components = new System.ComponentModel.Container();
			this.WeatherNotifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.WeatherNotifyText = new System.Windows.Forms.NotifyIcon(this.components);
			this.notyWindow = new PopupWindow();

			this.icon=new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("SharpWeather.App.ico"));

			this.WeatherNotifyIcon.ContextMenu = WeatherMainForm.Me.WeatherIconContectMenu;
			this.WeatherNotifyIcon.DoubleClick += new System.EventHandler(this.WeatherNotifyIcon_DoubleClick);
			this.WeatherNotifyIcon.Icon = icon;
			// The long date is the tooltip until CreateIcon writes the forecast text.
			this.WeatherNotifyIcon.Text = DateTime.Now.ToLongDateString();
			this.WeatherNotifyIcon.Visible = true;
			this.WeatherNotifyIcon.ContextMenu.Popup +=new EventHandler(ContextMenu_Popup);

			this.WeatherNotifyText.ContextMenu = WeatherMainForm.Me.WeatherIconContectMenu;
			this.WeatherNotifyText.DoubleClick += new System.EventHandler(this.WeatherNotifyIcon_DoubleClick);
			this.WeatherNotifyText.Icon = icon;
			this.WeatherNotifyText.Text = DateTime.Now.ToLongDateString();
			this.WeatherNotifyText.Visible = true;
			this.WeatherNotifyText.ContextMenu.Popup +=new EventHandler(ContextMenu_Popup);

			// These handlers are bound to the current WeatherMainForm.Me. ContentLocal rebinds
			// them whenever the menu opens.
			WeatherMainForm.Me.miAbout.Click += new EventHandler(miAbout_Click);
			WeatherMainForm.Me.miExit.Click += new EventHandler(miExit_Click);
			WeatherMainForm.Me.miForecastFor.Click += new EventHandler(miForecastFor_Click);
			WeatherMainForm.Me.miLocHolder.Click += new EventHandler(miLocHolder_Click);
			WeatherMainForm.Me.miMoreLocations.Click += new EventHandler(miMoreLocations_Click);
			WeatherMainForm.Me.miOptions.Click += new EventHandler(miOptions_Click);
			WeatherMainForm.Me.miShowMyWeather.Click += new EventHandler(miShowMyWeather_Click);


			notyWindow.BorderColor = Color.Black;
			notyWindow.CloseButton = true;
			notyWindow.MsgBackColor1 = Color.White;
			notyWindow.MsgBackColor2 = Color.White;
			notyWindow.MsgCursor = Cursors.Default;
			notyWindow.MsgFont = new Font("Microsoft Sans Serif", 8.25F);
			notyWindow.MsgForeColor = Color.Black;
			notyWindow.MsgKey = null;
			notyWindow.TitleBackColor1 = Color.SkyBlue;
			notyWindow.TitleBackColor2 = Color.SkyBlue;
			notyWindow.TitleCursor = Cursors.Default;
			notyWindow.TitleFont = tempWeather.ME.label1.Font;
			notyWindow.TitleForeColor = Color.Black;
			notyWindow.TitleKey = null;
			notyWindow.TopMost = false;
			// holdtime sets how long the popup stays up.
			notyWindow.WaitTime = WeatherMainForm.Me.holdtime;

			this.timer = new System.Windows.Forms.Timer();
			// update is in minutes. For example, 15 gives 15 * 1000 * 60 = 900000 ms. Windows
			// Forms Timer rejects an Interval below 1, so an update of 0 throws here.
			this.timer.Interval = WeatherMainForm.Me.update * 1000 * 60;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			this.timer.Start();


			// Draws the icons at once instead of waiting a full interval for the first tick.
			CreateIcon();

			// At startup notyWindow is non-null and hidden, so this call shows the popup and
			// fetches the forecasts.
			if(WeatherMainForm.Me.showBaloon) WeatherNotifyIcon_DoubleClick(null,null);
		}
		/// <summary>
		/// Disposes the component container only when disposing is true.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if (components != null) 
				{
					components.Dispose();
				}
		}

		private void WeatherNotifyIcon_DoubleClick(object sender, System.EventArgs e)
		{
			// After the popup has closed and notyWindow_Closed cleared the field, this call only
			// builds a new window. The next call shows it.
			if(notyWindow==null) {
				notyWindow = new PopupWindow();
				notyWindow.Closed +=new EventHandler(notyWindow_Closed);
			}
			else
				if(!notyWindow.Visible) {
				notyWindow.Show();
				// This test is false only while both icons already show iconWait, which is the
				// case during a refresh, so a second double-click then does nothing. The steps run
				// in this order: CreateIcon redraws the bitmaps, the wait icon covers the tray
				// while ShowNotice fetches, and ShowIcons restores icons from the fresh bitmaps.
				if(WeatherNotifyIcon.Icon != iconWait || WeatherNotifyText.Icon != iconWait) {
					ContentLocal();
					CreateIcon();
					WeatherNotifyIcon.Icon = iconWait;
					WeatherNotifyText.Icon = iconWait;
					ShowNotice(WeatherMainForm.Me.ulocs);
					ShowIcons();
				}
			}

		}
		/// <summary>
		/// Fetches every location in one call and expects one forecast per location, in the same
		/// order. All locations write into the same notyWindow and call Show after each one. An
		/// exception stops the loop and is only logged. An empty array shows nothing.
		/// </summary>
		private void ShowNotice(wLocation[] locs)
		{
			tempWeather=new ucWeather();

			try {
				wForecast[] forecasts = wReader.GetForecasts(locs,WeatherMainForm.Me.units);
				for(int i=0;i<locs.Length;i++) {
					// Year 1 is the default DateTime and -999 is the missing-temperature marker.
					// Either one sends the location to the "no data" branch below.
					if(forecasts[i].CurrentCondition.Date.Year!=1 & forecasts[i].CurrentCondition.Temperature != -999) {

						string windspeed = tempWeather.label17.Text;
						string baroread = tempWeather.label19.Text;
						string vis = tempWeather.label22.Text;

						// Non-metric unit labels are the default, and Metric swaps in labels 18
						// and 23.
						if(WeatherMainForm.Me.units == wReader.urlUnits.Metric) {
							windspeed = tempWeather.label18.Text;
							vis = tempWeather.label23.Text;
						}
						if(forecasts[i].CurrentCondition.BaroDesc == BaroCast.falling) baroread = tempWeather.label20.Text;
						if(forecasts[i].CurrentCondition.BaroDesc == BaroCast.steady)  baroread = tempWeather.label21.Text;

						notyWindow.TitleMessage = forecasts[i].CurrentCondition.Temperature.ToString() + "°";
						// 999 marks a missing reading and drops its line. For example, temperature
						// 21 with humidity 60 and the others at 999 gives the title "21°", a
						// newline, then label8's text followed by "60%".
						if(forecasts[i].CurrentCondition.BaroRead != 999F) notyWindow.TitleMessage = notyWindow.TitleMessage  + "\n" + tempWeather.label6.Text + forecasts[i].CurrentCondition.BaroRead.ToString() + " " + baroread;
						if(forecasts[i].CurrentCondition.Humidity != 999) notyWindow.TitleMessage = notyWindow.TitleMessage  + "\n" + tempWeather.label8.Text + forecasts[i].CurrentCondition.Humidity.ToString() + "%";
						if(forecasts[i].CurrentCondition.WindSpeed != 999) notyWindow.TitleMessage = notyWindow.TitleMessage  + "\n" + tempWeather.label13.Text + forecasts[i].CurrentCondition.WindSpeed.ToString() + " " + windspeed;
						if(forecasts[i].CurrentCondition.Visibility != 999F) notyWindow.TitleMessage = notyWindow.TitleMessage + "\n" + tempWeather.label10.Text + forecasts[i].CurrentCondition.Visibility.ToString() + " " + vis;

						notyWindow.Message = locs[i].ToString() + "\n" + forecasts[i].CurrentCondition.Date.ToString();
						// Only the first location sets the tray tooltips.
						if(i==0) {
							ttText = forecasts[i].CurrentCondition.ToString();
							this.WeatherNotifyIcon.Text = ttText;
							this.WeatherNotifyText.Text = ttText;
						}
					}
					else {
						notyWindow.TitleMessage =  tempWeather.ME.label16.Text;
						notyWindow.Message = locs[i].ToString();
					}
					// Runs in both branches, indexing imageList2 by the condition's icon number.
					notyWindow.TitleImage=WeatherMainForm.Me.imageList2.Images[forecasts[i].CurrentCondition.Icon];
					notyWindow.Show();
				}

			}
			catch(Exception e) {
				Logger.Write(e);
			}
		}
		private void ShowForm()
		{
			if(WeatherMainForm.Me ==null | WeatherMainForm.Me.IsDisposed) {
				// A replacement form becomes WeatherMainForm.Me. The tray keeps the old menu until
				// ContentLocal reassigns it on the next menu opening.
				WeatherMainForm.Me = new WeatherMainForm();
				mainForm = WeatherMainForm.Me;
				WeatherMainForm.Me.Closed +=new EventHandler(mainForm_Closed);
			}
			if(!mainForm.Visible) {
				mainForm = WeatherMainForm.Me;
				mainForm.Show();
				mainForm.Activate();
				return;
			}
			else {
				mainForm.Activate();
			}
		}

		private void mainForm_Closed(object sender, EventArgs e)
		{
			// Lets ExitThreadCore skip closing a form that is already gone.
			mainForm = null;
		}

		protected override void ExitThreadCore()
		{
			// Closes the main form if it is still referenced, before the base class ends the
			// message loop.
			if (mainForm != null) 
					mainForm.Close();
		
			base.ExitThreadCore ();
		}

		#region Context Menu Methods
		private void miAbout_Click(object sender, EventArgs e)
		{
			// Only one About window exists at a time. A click on an open one just activates it.
			if (about == null || about.IsDisposed)  {
				about = new About();
				about.Closed +=new EventHandler(about_Closed);
			}

			if(!about.Visible) {
				about.Show();
				about.Activate();
				return;
			}
			else {
				about.Activate();
				return;
			}
		}

		private void miExit_Click(object sender, EventArgs e)
		{
			this.ExitThread();
		}

		private void miForecastFor_Click(object sender, EventArgs e)
		{
			if (find == null || find.IsDisposed) {
				find = new Find();
				// Locations and units are copied only when the Find window is created, so a reused
				// window keeps the values it was given then.
				find.Locations = WeatherMainForm.Me.Locations;
				find.units = WeatherMainForm.Me.units;
				find.Closed +=new EventHandler(find_Closed);
			}

			if(!find.Visible) {
				find.Show();
				find.Activate();
				return;
			}
			else {
				find.Activate();
				return;
			}
		}

		private void miLocHolder_Click(object sender, EventArgs e)
		{
		
		}

		private void miMoreLocations_Click(object sender, EventArgs e)
		{
		
		}

		private void miOptions_Click(object sender, EventArgs e)
		{
			ShowForm();
		}

		private void miShowMyWeather_Click(object sender, EventArgs e)
		{
			// The same path as a double-click on either tray icon.
			WeatherNotifyIcon_DoubleClick(null,null);
		}
		#endregion

		private void ContextMenu_Popup(object sender, EventArgs e)
		{
			// Every opening of the menu rebinds it to the current WeatherMainForm.Me and reapplies
			// the culture.
			ContentLocal();
		}

		private void ContentLocal()
		{
			this.WeatherNotifyIcon.ContextMenu = WeatherMainForm.Me.WeatherIconContectMenu;
			this.WeatherNotifyText.ContextMenu = WeatherMainForm.Me.WeatherIconContectMenu;

			// Removing before adding keeps each handler attached once. Delegates with the same
			// target and method compare equal, so removal finds the earlier subscription.
			WeatherMainForm.Me.miAbout.Click -= new EventHandler(miAbout_Click);
			WeatherMainForm.Me.miExit.Click -= new EventHandler(miExit_Click);
			WeatherMainForm.Me.miForecastFor.Click -= new EventHandler(miForecastFor_Click);
			WeatherMainForm.Me.miLocHolder.Click -= new EventHandler(miLocHolder_Click);
			WeatherMainForm.Me.miMoreLocations.Click -= new EventHandler(miMoreLocations_Click);
			WeatherMainForm.Me.miOptions.Click -= new EventHandler(miOptions_Click);
			WeatherMainForm.Me.miShowMyWeather.Click -= new EventHandler(miShowMyWeather_Click);


			WeatherMainForm.Me.miAbout.Click += new EventHandler(miAbout_Click);
			WeatherMainForm.Me.miExit.Click += new EventHandler(miExit_Click);
			WeatherMainForm.Me.miForecastFor.Click += new EventHandler(miForecastFor_Click);
			WeatherMainForm.Me.miLocHolder.Click += new EventHandler(miLocHolder_Click);
			WeatherMainForm.Me.miMoreLocations.Click += new EventHandler(miMoreLocations_Click);
			WeatherMainForm.Me.miOptions.Click += new EventHandler(miOptions_Click);
			WeatherMainForm.Me.miShowMyWeather.Click += new EventHandler(miShowMyWeather_Click);

			local =WeatherMainForm.Me.local;
			// Sets the UI culture for this thread, which changes resource lookups made afterwards.
			// An unknown culture name throws here.
			Thread.CurrentThread.CurrentUICulture = new CultureInfo(local.ToLower());

		}

		#region Icon and/or Tooltip Refresh and Draw
		private void timer_Tick(object sender, System.EventArgs e)
		{
			CreateIcon();
		}

		private void CreateIcon()
		{
			try 	
			{
					// Only the current location is fetched for the icons.
					wLocation[] locs = new wLocation[1];
					locs[0] = WeatherMainForm.Me.currLocation;
					wForecast[] forecasts = wReader.GetForecasts(locs,WeatherMainForm.Me.units);
					Image icon=WeatherMainForm.Me.imageList1.Images[forecasts[0].CurrentCondition.Icon];
					int temp = forecasts[0].CurrentCondition.Temperature;
				ttText = forecasts[0].CurrentCondition.ToString();
				WeatherNotifyIcon.Text = ttText;
				WeatherNotifyText.Text = ttText;
				DrawWeatherIcon(icon,temp);
		
			}
			catch(Exception e)
			{
				// Any failure, such as a fetch error or an icon index outside imageList1, is
				// logged and leaves the previous icons in place.
				Logger.Write(e);
			}
		}

		private void DrawWeatherIcon(Image icon, int temp)
		{
			gIcon.Clear(Color.Transparent);
			gText.Clear(Color.Transparent);
			SolidBrush brush = new SolidBrush(WeatherMainForm.Me.ForeColor);
			// Scales the top-left 32x32 region of the image down to 16x16, so a larger source
			// image is cropped.
			gIcon.DrawImage(icon, 
				new Rectangle(0, 0, 16, 16),
				new Rectangle(0, 0, 32, 32),
				GraphicsUnit.Pixel);
			Font TextFont = WeatherMainForm.Me.Font;
			// Drawn at the origin with the main form's font and color. Wider text, such as "-12°",
			// can run past the 16-pixel edge and be clipped.
			gText.DrawString(temp.ToString()+"°",TextFont,brush,0,0);
			brush.Dispose();


			ShowIcons();
		}

		private void ShowIcons() 
		{
			// GetHicon makes a new icon handle from the bitmap each time this runs, so the previous
			// handles are destroyed once the tray shows the new ones.
			Icon oldIcon = iIcon, oldText = iText;
			iIcon = Icon.FromHandle(bIcon.GetHicon());
			iText = Icon.FromHandle(bText.GetHicon());
			if(WeatherNotifyIcon!=null ) WeatherNotifyIcon.Icon = iIcon;
			if(WeatherNotifyText!=null) WeatherNotifyText.Icon = iText;
			// Icons made by Icon.FromHandle do not own their handle, so DestroyIcon is what frees
			// it.
			if(oldIcon!=null) DestroyIcon(oldIcon.Handle);
			if(oldText!=null) DestroyIcon(oldText.Handle);
		}

		[DllImport("user32.dll")]
		private static extern bool DestroyIcon(IntPtr hIcon);
		#endregion

		#region Dialog Closing Routines to Reset Variables
		private void about_Closed(object sender, EventArgs e)
		{
			// Clearing the field makes the next menu click build a new About window.
			about=null;
		}
		private void find_Closed(object sender, EventArgs e)
		{
			find=null;
		}
		private void notyWindow_Closed(object sender, EventArgs e)
		{
			// Once this is null, the next double-click only creates a window and attaches this
			// handler, and the click after that shows it.
			notyWindow=null;
		}
		#endregion

	}
}
