using System;
using System.IO;

namespace SharpWeather
{
	/// <summary>
	/// Appends faults to SharpWeather.log beside the program.
	/// </summary>
	public class Logger
	{
		public static void Write(Exception e)
		{
			File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SharpWeather.log"),
				DateTime.Now.ToString("s") + " " + e.ToString() + Environment.NewLine);
		}
	}
}
