using System;
using System.IO;

namespace SharpWeather
{
	/// <summary>
	/// Appends faults to SharpWeather.log in the user's own SharpWeather folder, which a user who
	/// is not an administrator can write.
	/// </summary>
	public class Logger
	{
		public static void Write(Exception e)
		{
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SharpWeather");
			Directory.CreateDirectory(folder);
			File.AppendAllText(Path.Combine(folder, "SharpWeather.log"),
				DateTime.Now.ToString("s") + " " + e.ToString() + Environment.NewLine);
		}
	}
}
