using System;
using System.Text;
using System.Security.Cryptography;
using System.ComponentModel;
using System.IO;
using EVSANO.DotAlert;

namespace EVSANO.DotAlert.License
{
	/// <summary>
	/// This class represents the provider class for all controls in this package.
	/// </summary>
	[ToolboxItem(false), Browsable(false), DesignTimeVisible(false)]
	internal sealed class EVSANOLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Key and IV are each the MD5 of the ASCII text, which is 16 bytes, so Rijndael runs with
		/// a 128-bit key in CBC mode. Encrypt reads UTF-8 but Decrypt returns ASCII, so only ASCII
		/// text round-trips unchanged.
		/// </summary>
		private class Crypto
		{
			internal string EncyrptString(string inputString, string passPhrase, string IVString)
			{
				RijndaelManaged RijndaelCipher = new RijndaelManaged();
				MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
				SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
				byte[] PlainText = System.Text.Encoding.UTF8.GetBytes(inputString);
				RijndaelCipher.Key = md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(passPhrase));
				RijndaelCipher.IV = md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(IVString));
				RijndaelCipher.Mode = CipherMode.CBC;
				MemoryStream ms = new MemoryStream();
				CryptoStream encStream = new CryptoStream(ms, RijndaelCipher.CreateEncryptor(), CryptoStreamMode.Write);
				encStream.Write(PlainText, 0, PlainText.Length);
				encStream.FlushFinalBlock();
				byte[] CipherBytes = ms.ToArray();
				return Convert.ToBase64String(CipherBytes);
			}

			internal string DecryptString(string inputString, string passPhrase, string IVString)
			{
				RijndaelManaged RijndaelCipher = new RijndaelManaged();
				MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
				RijndaelCipher.Key = md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(passPhrase));
				RijndaelCipher.IV = md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(IVString));
				RijndaelCipher.Mode = CipherMode.CBC;
				// Invalid Base64 throws FormatException. A wrong key or IV usually makes
				// FlushFinalBlock throw a padding CryptographicException.
				byte[] encryptedData = Convert.FromBase64String(inputString);
				MemoryStream ms = new MemoryStream();
				CryptoStream decStream = new CryptoStream(ms, RijndaelCipher.CreateDecryptor(), CryptoStreamMode.Write);
				decStream.Write(encryptedData, 0, encryptedData.Length);
				decStream.FlushFinalBlock();
				byte[] plainText = ms.ToArray();
				return System.Text.Encoding.ASCII.GetString(plainText);
			}
			
		}

		/// <summary>
		/// This Method returns the license to be used for this provider based on context, type, instance and allowExceptions rules
		/// </summary>
		/// <param name="context">Context of the nlicense, combination of siteid and providerid are used to identify the license.. 
		/// So no 2 controls having same siteid and providerid can have different license</param>
		/// <param name="type"> Type to be licensed</param>
		/// <param name="instance">Instance of object</param>
		/// <param name="allowExceptions">Indicates whether exceptions should be allowed</param>
		/// <returns>Proper EVSANOLicense object</returns>
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions)
		{

			try
			{
				EVSANOLicense t=null;

				//if the type is PopupWindow, return the valid keys.
				if(type==typeof(PopupWindow))
				{
					if(context.UsageMode==LicenseUsageMode.Runtime)
					{
						t=new EVSANOLicense("valid");
						return t;
					}
					else if(context.UsageMode==LicenseUsageMode.Designtime)
					{
						t=new EVSANOLicense("valid");
						t=t;
						return t;
					}
				}
				
				//if control is not PopupWindow.. return NULL
				return null;
			}
			catch(System.Exception excep)
			{
				throw excep;
			}
			
		}
	}
}
