// Stand-in for the vendor's weather service, which can't be had here: serves the observations in
// observations.xml beside it on localhost, as GET /weather?loc=NAME&unit=m|s.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace WeatherService
{
	public class Program
	{
		/// <summary>
		/// Listens on localhost, on the port given as the argument (default 8085), until stopped.
		/// </summary>
		public static void Main(string[] args)
		{
			string port = args.Length > 0 ? args[0] : "8085";
			XmlDocument data = new XmlDocument();
			data.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "observations.xml"));
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://localhost:" + port + "/");
			listener.Start();
			Console.WriteLine("Weather service stand-in on http://localhost:" + port + "/weather");
			while(true) {
				HttpListenerContext context = listener.GetContext();
				string answer = null;
				if(context.Request.Url.AbsolutePath == "/weather") {
					answer = Answer(data, context.Request.QueryString["loc"], context.Request.QueryString["unit"] == "s");
				}
				context.Response.StatusCode = answer == null ? 404 : 200;
				if(answer != null) {
					byte[] body = Encoding.UTF8.GetBytes(answer);
					context.Response.ContentType = "text/xml; charset=utf-8";
					context.Response.OutputStream.Write(body, 0, body.Length);
				}
				context.Response.Close();
			}
		}

		/// <summary>
		/// The place's last observation, in standard units if asked; null for an unknown place.
		/// </summary>
		static string Answer(XmlDocument data, string loc, bool standard)
		{
			foreach(XmlElement place in data.SelectNodes("/observations/place")) {
				if(!string.Equals(place.GetAttribute("name"), loc, StringComparison.OrdinalIgnoreCase)) continue;
				XmlDocument doc = new XmlDocument();
				XmlElement weather = (XmlElement)doc.AppendChild(doc.CreateElement("weather"));
				weather.SetAttribute("unit", standard ? "s" : "m");
				weather.AppendChild(doc.CreateElement("loc")).InnerText = place.GetAttribute("name");
				XmlElement cc = (XmlElement)weather.AppendChild(doc.CreateElement("cc"));
				foreach(XmlAttribute a in place.Attributes) {
					if(a.Name != "name") cc.SetAttribute(a.Name, standard ? Standard(a.Name, a.Value) : a.Value);
				}
				return doc.OuterXml;
			}
			return null;
		}

		/// <summary>
		/// A metric value in standard units: °F, inHg, mph, miles; N/A stays N/A.
		/// </summary>
		static string Standard(string name, string value)
		{
			double v;
			if(!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return value;
			switch(name) {
				case "tmp": v = Math.Round(v * 9 / 5 + 32); break;
				case "bar": v = Math.Round(v * 0.02953, 2); break;
				case "wind": v = Math.Round(v / 1.609344); break;
				case "vis": v = Math.Round(v / 1.609344, 1); break;
				default: return value;
			}
			return v.ToString(CultureInfo.InvariantCulture);
		}
	}
}
