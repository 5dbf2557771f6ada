/*
 * Shows two alerts from one PopupWindow and prints each of their events to the console. open
 * counts the alerts shown but not yet closed, and the loop ends when it falls back to zero. The
 * handlers are attached once, before the first Show, so they serve both alerts.
 */
using System;
using System.Windows.Forms;
using EVSANO.DotAlert;

namespace EVSANO.DotAlert.Example
{
	/// <summary>
	/// Shows two alerts and prints each event they raise; ends when the last one has closed.
	/// </summary>
	class Program
	{
		/// <summary>
		/// Goes up on each Show and down on each Closed.
		/// </summary>
		static int open = 0;

		[STAThread]
		static void Main()
		{
			PopupWindow popup = new PopupWindow();
			popup.CloseButton = true;
			popup.TitleClick += new PopupWindow.APEventClickEventHandler(popup_TitleClick);
			popup.MessageClick += new PopupWindow.APEventClickEventHandler(popup_MessageClick);
			popup.CloseButtonClick += new PopupWindow.APEventClickEventHandler(popup_CloseButtonClick);
			popup.Closed += new EventHandler(popup_Closed);
			// Each pass of this loop opens another alert from the same PopupWindow, as the tests'
			// Newest shows a new form each time.
			for(int i = 1; i <= 2; i++)
			{
				popup.TitleMessage = "Alert " + i;
				popup.Message = "Click the title, the message or the close button.";
				// Set before Show, because an alert keeps the keys it had when it was shown. Here
				// the handlers print 1 or 2.
				popup.TitleKey = popup.MsgKey = i;
				popup.Show();
				open++;
			}
			// Runs without a main form, so only Application.Exit in popup_Closed stops it.
			Application.Run();
		}

		static void popup_TitleClick(object sender, APEventClick e)
		{
			Console.WriteLine("TitleClick: key " + e.Key);
		}

		static void popup_MessageClick(object sender, APEventClick e)
		{
			Console.WriteLine("MessageClick: key " + e.Key);
		}

		static void popup_CloseButtonClick(object sender, APEventClick e)
		{
			Console.WriteLine("CloseButtonClick");
		}

		static void popup_Closed(object sender, EventArgs e)
		{
			Console.WriteLine("Closed");
			// With two alerts, this exits on the second Closed.
			if(--open == 0) Application.Exit();
		}
	}
}
