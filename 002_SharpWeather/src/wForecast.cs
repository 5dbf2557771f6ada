using System;

namespace SharpWeather
{
	/// <summary>
	/// The weather service's answer for one location. A new one holds the "no data" values.
	/// </summary>
	public class wForecast
	{
		public wCondition CurrentCondition = new wCondition();
	}

	/// <summary>
	/// The current condition at a location. 999 (-999 for the temperature) marks a value the
	/// service did not give; Icon 48 is the "no data" picture.
	/// </summary>
	public class wCondition
	{
		public DateTime Date;
		public int Temperature = -999;
		public float BaroRead = 999F;
		public BaroCast BaroDesc = BaroCast.steady;
		public int Humidity = 999;
		public int WindSpeed = 999;
		public float Visibility = 999F;
		public int Icon = 48;
		public string Text = "";

		/// <summary>
		/// The tray tooltip: temperature and the condition in words, cut to the 63 characters
		/// a NotifyIcon takes.
		/// </summary>
		public override string ToString()
		{
			string s = Temperature.ToString() + "° " + Text;
			return s.Length > 63 ? s.Substring(0, 63) : s;
		}
	}

	/// <summary>
	/// Barometer trend
	/// </summary>
	public enum BaroCast
	{
		rising,
		falling,
		steady
	}
}
