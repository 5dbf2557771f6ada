using System;
using System.Windows.Forms;

namespace SharpWeather
{
	/// <summary>
	/// Starts the tray program.
	/// </summary>
	public class Program
	{
		[STAThread]
		static void Main()
		{
			WeatherApplicationContext context = new WeatherApplicationContext();
			Application.Run(context);
			// Mono throws from the finalizer of a NotifyIcon left undisposed, and its NotifyIcon does
			// not join the container it is given, so the tray icons are disposed here by name.
			context.WeatherNotifyIcon.Dispose();
			context.WeatherNotifyText.Dispose();
			context.Dispose();
		}
	}
}
