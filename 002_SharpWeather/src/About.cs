/*
 * Dialog showing the running assembly's name and version, built in code; OK or Enter closes it.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace SharpWeather
{
	/// <summary>
	/// The program's name and version.
	/// </summary>
	public class About : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Button btnOK;

		public About()
		{
			AssemblyName name = Assembly.GetExecutingAssembly().GetName();
			this.lblName = new Label();
			this.lblName.Text = name.Name + " " + name.Version.ToString();
			this.lblName.Location = new Point(10, 15);
			this.lblName.AutoSize = true;
			this.btnOK = new Button();
			this.btnOK.Text = "OK";
			this.btnOK.Location = new Point(110, 50);
			this.btnOK.Click += new EventHandler(btnOK_Click);
			this.Controls.Add(lblName);
			this.Controls.Add(btnOK);
			// Lets Enter click OK.
			this.AcceptButton = btnOK;
			this.ClientSize = new Size(200, 85);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Text = "About " + name.Name;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// Close with nothing else to clean up, as the dialog holds only its two controls.
			this.Close();
		}
	}
}
