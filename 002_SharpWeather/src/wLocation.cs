namespace SharpWeather
{
	/// <summary>
	/// A place that the weather service knows by name.
	/// </summary>
	public class wLocation
	{
		private string name;

		public wLocation(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}
	}
}
