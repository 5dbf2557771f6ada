using System;
using System.Drawing;
using System.Windows.Forms;

namespace SharpWeather
{
	/// <summary>
	/// "Forecast for": shows the current weather of one of the user's locations, or of a location
	/// typed by name.
	/// </summary>
	public class Find : System.Windows.Forms.Form
	{
		/// <summary>
		/// The user's locations, offered in the list
		/// </summary>
		public wLocation[] Locations;
		/// <summary>
		/// Units to read the weather in
		/// </summary>
		public wReader.urlUnits units;
		internal System.Windows.Forms.ComboBox cbLocation;
		internal System.Windows.Forms.Button btnFind;
		internal ucWeather weather;

		public Find()
		{
			this.cbLocation = new ComboBox();
			this.cbLocation.Location = new Point(8, 10);
			this.cbLocation.Width = 170;
			this.btnFind = new Button();
			this.btnFind.Text = "Show";
			this.btnFind.Location = new Point(186, 9);
			this.btnFind.Click += new EventHandler(btnFind_Click);
			this.weather = new ucWeather();
			this.weather.Location = new Point(0, 40);
			this.Controls.Add(cbLocation);
			this.Controls.Add(btnFind);
			this.Controls.Add(weather);
			this.AcceptButton = btnFind;
			this.ClientSize = new Size(270, 225);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Text = "Forecast for";
			this.Load += new EventHandler(Find_Load);
		}

		private void Find_Load(object sender, EventArgs e)
		{
			cbLocation.Items.AddRange(Locations);
		}

		private void btnFind_Click(object sender, EventArgs e)
		{
			wLocation loc = new wLocation(cbLocation.Text.Trim());
			wForecast[] forecasts = wReader.GetForecasts(new wLocation[] { loc }, units);
			weather.ShowForecast(loc, forecasts[0], units);
		}
	}
}
