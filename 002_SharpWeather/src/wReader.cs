using System;
using System.Configuration;
using System.Globalization;
using System.Xml;

namespace SharpWeather
{
	/// <summary>
	/// Reads the current weather from the weather service, whose address is the setting
	/// WeatherService in SharpWeather.exe.config.
	/// </summary>
	public class wReader
	{
		/// <summary>
		/// Units asked of the service: Standard (°F, inHg, mph, miles) or Metric (°C, mb, km/h, km)
		/// </summary>
		public enum urlUnits
		{
			Standard,
			Metric
		}

		/// <summary>
		/// One forecast per location, in order. A location the service does not answer for gets
		/// the "no data" forecast, and the fault goes to the log.
		/// </summary>
		public static wForecast[] GetForecasts(wLocation[] locs, urlUnits units)
		{
			string url = ConfigurationManager.OpenExeConfiguration(typeof(wReader).Assembly.Location).AppSettings.Settings["WeatherService"].Value;
			wForecast[] forecasts = new wForecast[locs.Length];
			for(int i=0;i<locs.Length;i++) {
				forecasts[i] = new wForecast();
				try {
					XmlDocument doc = new XmlDocument();
					doc.Load(url + "?loc=" + Uri.EscapeDataString(locs[i].ToString()) + "&unit=" + (units == urlUnits.Metric ? "m" : "s"));
					XmlElement cc = (XmlElement)doc.SelectSingleNode("/weather/cc");
					wCondition c = new wCondition();
					c.Date = DateTime.Parse(cc.GetAttribute("date"), CultureInfo.InvariantCulture);
					c.Text = cc.GetAttribute("t");
					c.Icon = (int)Read(cc, "icon", 48);
					c.Temperature = (int)Read(cc, "tmp", -999);
					c.BaroRead = Read(cc, "bar", 999F);
					if(Enum.IsDefined(typeof(BaroCast), cc.GetAttribute("bard"))) c.BaroDesc = (BaroCast)Enum.Parse(typeof(BaroCast), cc.GetAttribute("bard"));
					c.Humidity = (int)Read(cc, "hmid", 999);
					c.WindSpeed = (int)Read(cc, "wind", 999);
					c.Visibility = Read(cc, "vis", 999F);
					forecasts[i].CurrentCondition = c;
				}
				catch(Exception e) {
					Logger.Write(e);
				}
			}
			return forecasts;
		}

		/// <summary>
		/// A number of the answer, or notAvailable where the service says N/A.
		/// </summary>
		private static float Read(XmlElement cc, string name, float notAvailable)
		{
			string value = cc.GetAttribute(name);
			return value == "N/A" ? notAvailable : float.Parse(value, CultureInfo.InvariantCulture);
		}
	}
}
