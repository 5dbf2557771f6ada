using System.ComponentModel;

namespace EVSANO.DotAlert.License
{
	/// <summary>
	/// This class represents the licensing for the controls in this package
	/// </summary>
	[ToolboxItem(false), Browsable(false), DesignTimeVisible(false)]
	internal sealed class EVSANOLicense : System.ComponentModel.License
	{
		/// <summary>
		/// The key string is returned unchanged through LicenseKey.
		/// </summary>
		private string str;
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="t">Key we need to decode</param>
		internal EVSANOLicense(string t)
		{
			str=t;
		}
		/// <summary>
		/// Return the key that we are holding in case visual studio queries the license..
		/// </summary>
		public override string LicenseKey
		{
			get
			{
				return str;
			}
		}
		/// <summary>
		/// Default dispose.
		/// </summary>
		public override void Dispose()
		{
			
		}
	}
}
