using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SharpWeather
{
	/// <summary>
	/// The options form. It also holds the tray menu and the weather pictures, and the settings,
	/// read from HKCU\SOFTWARE\weathervendor.example\SharpWeather when it is built.
	/// </summary>
	public class WeatherMainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// The newest instance
		/// </summary>
		public static WeatherMainForm Me;
		private const string KeyName = "SOFTWARE\\weathervendor.example\\SharpWeather";

		/// <summary>
		/// Language (Localization)
		/// </summary>
		public string local;
		/// <summary>
		/// The user's locations (Locations)
		/// </summary>
		public wLocation[] ulocs;
		/// <summary>
		/// Location shown in the tray (CurrentLocation)
		/// </summary>
		public wLocation currLocation;
		/// <summary>
		/// Units (Units)
		/// </summary>
		public wReader.urlUnits units;
		/// <summary>
		/// Minutes between refreshes (Update)
		/// </summary>
		public int update;
		/// <summary>
		/// Seconds a notice stays, 0 until closed (HoldTime)
		/// </summary>
		public int holdtime;
		/// <summary>
		/// Show the notices at start (ShowBaloon)
		/// </summary>
		public bool showBaloon;

		public System.Windows.Forms.ContextMenu WeatherIconContectMenu;
		public System.Windows.Forms.MenuItem miShowMyWeather;
		public System.Windows.Forms.MenuItem miForecastFor;
		public System.Windows.Forms.MenuItem miLocHolder;
		public System.Windows.Forms.MenuItem miMoreLocations;
		public System.Windows.Forms.MenuItem miOptions;
		public System.Windows.Forms.MenuItem miAbout;
		public System.Windows.Forms.MenuItem miExit;
		/// <summary>
		/// Tray pictures (32x32), one per icon number of the weather service
		/// </summary>
		public System.Windows.Forms.ImageList imageList1;
		/// <summary>
		/// Notice title pictures, one per icon number of the weather service
		/// </summary>
		public System.Windows.Forms.ImageList imageList2;
		internal System.Windows.Forms.TextBox txtLocal;
		internal System.Windows.Forms.TextBox txtLocations;
		internal System.Windows.Forms.TextBox txtCurrLocation;
		internal System.Windows.Forms.ComboBox cbUnits;
		internal System.Windows.Forms.NumericUpDown nudUpdate;
		internal System.Windows.Forms.NumericUpDown nudHoldTime;
		internal System.Windows.Forms.CheckBox chkShowBaloon;
		internal System.Windows.Forms.Button btnOK;

		public WeatherMainForm()
		{
			InitializeComponent();
			LoadSettings();
			Me = this;
		}

		private void InitializeComponent()
		{
			this.miShowMyWeather = new MenuItem("Show my weather");
			this.miForecastFor = new MenuItem("Forecast for...");
			this.miLocHolder = new MenuItem("My locations");
			this.miMoreLocations = new MenuItem("More locations...");
			this.miOptions = new MenuItem("Options...");
			this.miAbout = new MenuItem("About...");
			this.miExit = new MenuItem("Exit");
			// Not one of the form's components, so the tray keeps its menu when the form is disposed.
			this.WeatherIconContectMenu = new ContextMenu(new MenuItem[] {
				miShowMyWeather, miForecastFor, miLocHolder, miMoreLocations, miOptions, miAbout, miExit});

			// Blank placeholders for the icon numbers 0 to 47 and 48, "no data".
			this.imageList1 = new ImageList();
			this.imageList1.ImageSize = new Size(32, 32);
			this.imageList2 = new ImageList();
			for(int i=0;i<=48;i++) {
				this.imageList1.Images.Add(new Bitmap(32, 32));
				this.imageList2.Images.Add(new Bitmap(16, 16));
			}

			this.txtLocal = new TextBox();
			this.txtLocations = new TextBox();
			this.txtLocations.Multiline = true;
			this.txtLocations.AcceptsReturn = true;
			this.txtLocations.ScrollBars = ScrollBars.Vertical;
			this.txtLocations.Height = 80;
			this.txtCurrLocation = new TextBox();
			this.cbUnits = new ComboBox();
			this.cbUnits.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbUnits.Items.AddRange(Enum.GetNames(typeof(wReader.urlUnits)));
			this.nudUpdate = new NumericUpDown();
			this.nudUpdate.Minimum = 1;
			this.nudUpdate.Maximum = 1440;
			this.nudHoldTime = new NumericUpDown();
			this.nudHoldTime.Maximum = 3600;
			this.chkShowBaloon = new CheckBox();
			this.btnOK = new Button();
			this.btnOK.Text = "OK";
			this.btnOK.Click += new EventHandler(btnOK_Click);

			int y = 10;
			y = AddRow("Language:", txtLocal, y);
			y = AddRow("Locations (one a line):", txtLocations, y);
			y = AddRow("Location in the tray:", txtCurrLocation, y);
			y = AddRow("Units:", cbUnits, y);
			y = AddRow("Update (minutes):", nudUpdate, y);
			y = AddRow("Notice time (s, 0 = until closed):", nudHoldTime, y);
			y = AddRow("Show the notices at start:", chkShowBaloon, y);
			this.btnOK.Location = new Point(330, y);
			this.Controls.Add(btnOK);
			this.AcceptButton = btnOK;
			this.ClientSize = new Size(420, y + 35);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Text = "SharpWeather Options";
		}

		private int AddRow(string text, Control c, int y)
		{
			Label l = new Label();
			l.Text = text;
			l.Location = new Point(10, y + 3);
			l.Size = new Size(200, 20);
			c.Location = new Point(215, y);
			c.Width = 190;
			this.Controls.Add(l);
			this.Controls.Add(c);
			return y + c.Height + 8;
		}

		/// <summary>
		/// The user's locations
		/// </summary>
		public wLocation[] Locations
		{
			get { return ulocs; }
		}

		/// <summary>
		/// Reads the settings into the fields and the controls.
		/// </summary>
		private void LoadSettings()
		{
			RegistryKey rk = Registry.CurrentUser.CreateSubKey(KeyName);
			local = (string)rk.GetValue("Localization", "EN");
			string[] names = (string[])rk.GetValue("Locations", new string[0]);
			ulocs = new wLocation[names.Length];
			for(int i=0;i<names.Length;i++) ulocs[i] = new wLocation(names[i]);
			currLocation = new wLocation((string)rk.GetValue("CurrentLocation", ""));
			units = (wReader.urlUnits)Enum.Parse(typeof(wReader.urlUnits), (string)rk.GetValue("Units", "Standard"));
			update = (int)rk.GetValue("Update", 15);
			holdtime = (int)rk.GetValue("HoldTime", 0);
			showBaloon = (int)rk.GetValue("ShowBaloon", 0) != 0;
			rk.Close();

			txtLocal.Text = local;
			txtLocations.Lines = names;
			txtCurrLocation.Text = currLocation.ToString();
			cbUnits.SelectedItem = units.ToString();
			nudUpdate.Value = update;
			nudHoldTime.Value = holdtime;
			chkShowBaloon.Checked = showBaloon;
		}

		/// <summary>
		/// Writes the settings to the registry, reads them back into the fields and closes.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			ArrayList names = new ArrayList();
			foreach(string line in txtLocations.Lines) {
				if(line.Trim().Length > 0) names.Add(line.Trim());
			}
			RegistryKey rk = Registry.CurrentUser.CreateSubKey(KeyName);
			rk.SetValue("Localization", txtLocal.Text);
			rk.SetValue("Locations", (string[])names.ToArray(typeof(string)));
			rk.SetValue("CurrentLocation", txtCurrLocation.Text.Trim());
			rk.SetValue("Units", (string)cbUnits.SelectedItem);
			rk.SetValue("Update", (int)nudUpdate.Value);
			rk.SetValue("HoldTime", (int)nudHoldTime.Value);
			rk.SetValue("ShowBaloon", chkShowBaloon.Checked ? 1 : 0);
			rk.Close();
			LoadSettings();
			this.Close();
		}
	}
}
