using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace SharpWeather
{
	/// <summary>
	/// Shows one location's weather. Its texts come from ucWeather.resx, so that a culture can be
	/// added; the hidden labels 16 to 23 hold the texts of "no data", the units and the trends.
	/// </summary>
	public class ucWeather : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// This control
		/// </summary>
		public ucWeather ME;
		public System.Windows.Forms.Label label1;
		public System.Windows.Forms.Label label2;
		public System.Windows.Forms.Label label3;
		public System.Windows.Forms.Label label4;
		public System.Windows.Forms.Label label6;
		public System.Windows.Forms.Label label7;
		public System.Windows.Forms.Label label8;
		public System.Windows.Forms.Label label9;
		public System.Windows.Forms.Label label10;
		public System.Windows.Forms.Label label11;
		public System.Windows.Forms.Label label13;
		public System.Windows.Forms.Label label14;
		public System.Windows.Forms.Label label16;
		public System.Windows.Forms.Label label17;
		public System.Windows.Forms.Label label18;
		public System.Windows.Forms.Label label19;
		public System.Windows.Forms.Label label20;
		public System.Windows.Forms.Label label21;
		public System.Windows.Forms.Label label22;
		public System.Windows.Forms.Label label23;

		public ucWeather()
		{
			InitializeComponent();
			ME = this;
		}

		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(ucWeather));
			this.label1 = NewLabel(resources, "label1", 8, 8);
			this.label1.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
			this.label2 = NewLabel(resources, "label2", 8, 30);
			this.label3 = NewLabel(resources, "label3", 8, 50);
			this.label4 = NewLabel(resources, "label4", 8, 70);
			this.label6 = NewLabel(resources, "label6", 8, 96);
			this.label7 = NewLabel(resources, "label7", 100, 96);
			this.label8 = NewLabel(resources, "label8", 8, 116);
			this.label9 = NewLabel(resources, "label9", 100, 116);
			this.label13 = NewLabel(resources, "label13", 8, 136);
			this.label14 = NewLabel(resources, "label14", 100, 136);
			this.label10 = NewLabel(resources, "label10", 8, 156);
			this.label11 = NewLabel(resources, "label11", 100, 156);
			this.label16 = NewLabel(resources, "label16", -1, -1);
			this.label17 = NewLabel(resources, "label17", -1, -1);
			this.label18 = NewLabel(resources, "label18", -1, -1);
			this.label19 = NewLabel(resources, "label19", -1, -1);
			this.label20 = NewLabel(resources, "label20", -1, -1);
			this.label21 = NewLabel(resources, "label21", -1, -1);
			this.label22 = NewLabel(resources, "label22", -1, -1);
			this.label23 = NewLabel(resources, "label23", -1, -1);
			this.Size = new Size(260, 180);
		}

		/// <summary>
		/// A label with its text from the resources; one at a negative position only holds its
		/// text and is not shown.
		/// </summary>
		private Label NewLabel(ResourceManager resources, string name, int x, int y)
		{
			Label l = new Label();
			l.Name = name;
			l.Text = resources.GetString(name + ".Text");
			l.Location = new Point(x, y);
			l.AutoSize = true;
			if(x >= 0) this.Controls.Add(l);
			return l;
		}

		/// <summary>
		/// Shows the location's current condition in the given units; a value the service did
		/// not give shows as label16's text.
		/// </summary>
		public void ShowForecast(wLocation loc, wForecast forecast, wReader.urlUnits units)
		{
			wCondition c = forecast.CurrentCondition;
			bool metric = units == wReader.urlUnits.Metric;
			string baroread = label19.Text;
			if(c.BaroDesc == BaroCast.falling) baroread = label20.Text;
			if(c.BaroDesc == BaroCast.steady) baroread = label21.Text;

			label1.Text = loc.ToString();
			label2.Text = c.Temperature == -999 ? label16.Text : c.Temperature.ToString() + "°";
			label3.Text = c.Text;
			label4.Text = c.Date.Year == 1 ? "" : c.Date.ToString();
			label7.Text = Value(c.BaroRead, baroread);
			label9.Text = Value(c.Humidity, "%");
			label14.Text = Value(c.WindSpeed, metric ? label18.Text : label17.Text);
			label11.Text = Value(c.Visibility, metric ? label23.Text : label22.Text);
		}

		private string Value(float value, string unit)
		{
			return value == 999F ? label16.Text : value.ToString() + " " + unit;
		}
	}
}
