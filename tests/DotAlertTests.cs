/*
 * Tests PopupWindow by showing alerts and pumping messages until they appear or close. They raise
 * the alert form's mouse handlers directly through Ui, and read private fields by reflection.
 * closed counts Closed events per test instance, so each test starts from zero.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EVSANO.DotAlert;
using Xunit;

public class DotAlertTests
{
	int closed = 0;

	PopupWindow NewPopup()
	{
		PopupWindow p = new PopupWindow();
		p.TitleMessage = "Title";
		p.Message = "A message\nof two lines";
		p.Closed += delegate { closed++; };
		return p;
	}

	/// <summary>
	/// IMPOP holds the form of the latest Show.
	/// </summary>
	static Form Newest(PopupWindow p)
	{
		return (Form)Ui.Field(p, "IMPOP");
	}

	[Fact]
	public void Show_SlidesUpToTheBottomRight_AndStacksEarlierAlertsAbove()
	{
		// Two alerts of different sizes shown back to back, as SharpWeather's ShowNotice does.
		PopupWindow p = NewPopup();
		p.Show();
		Form first = Newest(p);
		// Show sizes the alert before it slides up; a 2x2 alert would arrive before it is sized.
		int height = first.Height;
		p.Message = "A message\nof\nfour lines";
		p.Show();
		Form second = Newest(p);
		Assert.True(Ui.Pump(() => p.Visible, 5000));
		System.Drawing.Rectangle area = Screen.GetWorkingArea(first);
		Assert.Equal(height, first.Height);
		Assert.NotEqual(first.Height, second.Height);
		Assert.Equal(area.Bottom, second.Bottom);
		Assert.Equal(area.Right, second.Right);
		// The first alert must sit within 3 pixels above the second, which takes the bottom right
		// corner.
		Assert.InRange(first.Bottom, second.Top - 3, second.Top + 3);
		p.Close(false);
		first.Close();
	}

	[Fact]
	public void WaitTime_FadesAndCloses_ZeroKeepsTheAlertOpen()
	{
		PopupWindow p = NewPopup();
		// One second, then a fade; the test expects Closed within five.
		p.WaitTime = 1;
		p.Show();
		Assert.True(Ui.Pump(() => closed == 1, 5000));
		Assert.False(p.Visible);

		p.WaitTime = 0;
		p.Show();
		// With 0 the alert must still be open after 2.5 seconds.
		Assert.False(Ui.Pump(() => closed == 2, 2500));
		Assert.True(p.Visible);
		p.Close(false);
	}

	[Fact]
	public void TitleAndMessageClicks_CarryTheirKeys_AndCloseUnlessHandled()
	{
		PopupWindow p = NewPopup();
		object key = null;
		bool handle = true;
		p.TitleKey = "title key";
		p.MsgKey = "message key";
		p.TitleClick += delegate(object s, APEventClick e) { key = e.Key; e.Handled = handle; };
		p.MessageClick += delegate(object s, APEventClick e) { key = e.Key; e.Handled = handle; };
		p.Show();
		Assert.True(Ui.Pump(() => p.Visible, 5000));
		Form f = Newest(p);
		// The click below must still report "title key": the key is taken at Show.
		p.TitleKey = "changed after Show";

		// Near the top is the title; f.Height - 8 is in the message area.
		Ui.Mouse(f, "OnMouseDown", 5, 5);
		Assert.Equal("title key", key);
		Ui.Mouse(f, "OnMouseDown", 5, f.Height - 8);
		Assert.Equal("message key", key);
		// Handled set to true keeps the alert open.
		Assert.False(Ui.Pump(() => closed == 1, 500));

		handle = false;
		Ui.Mouse(f, "OnMouseDown", 5, f.Height - 8);
		Assert.True(Ui.Pump(() => closed == 1, 3000));
	}

	[Fact]
	public void AClickWithNoHandler_ClosesTheAlert()
	{
		PopupWindow p = NewPopup();
		p.Show();
		Assert.True(Ui.Pump(() => p.Visible, 5000));
		Ui.Mouse(Newest(p), "OnMouseDown", 5, 5);
		Assert.True(Ui.Pump(() => closed == 1, 3000));
	}

	[Fact]
	public void CloseButton_RaisesCloseButtonClick_AndClosesUnlessHandled()
	{
		PopupWindow p = NewPopup();
		int clicks = 0;
		bool handle = true;
		p.CloseButton = true;
		p.CloseButtonClick += delegate(object s, APEventClick e) { clicks++; e.Handled = handle; };
		p.Show();
		Assert.True(Ui.Pump(() => p.Visible, 5000));
		Form f = Newest(p);

		// The close button sits at the top right, 11 pixels in from the edge.
		Ui.Mouse(f, "OnMouseUp", f.Width - 11, 10);
		Assert.Equal(1, clicks);
		Assert.False(Ui.Pump(() => closed == 1, 500));

		handle = false;
		Ui.Mouse(f, "OnMouseUp", f.Width - 11, 10);
		Assert.Equal(2, clicks);
		Assert.True(Ui.Pump(() => closed == 1, 3000));
	}

	[Fact]
	public void CloseWithoutFade_ClosesAtOnce_AndTopMostFollowsTheProperty()
	{
		PopupWindow p = NewPopup();
		p.Show();
		Assert.False(Newest(p).TopMost);
		Assert.True(Ui.Pump(() => p.Visible, 5000));
		p.Close(false);
		// Close(false) raises Closed at once, with no pumping.
		Assert.Equal(1, closed);

		p.TopMost = true;
		p.Show();
		Assert.True(Newest(p).TopMost);
		Assert.True(Ui.Pump(() => p.Visible, 5000));
		p.Close(false);
	}

	[Fact]
	public void License_IsGrantedForPopupWindowOnly()
	{
		// Only PopupWindow gets a license: the provider, a non-public type, returns null for Form.
		Assert.Equal("valid", ((License)Ui.Field(new PopupWindow(), "license")).LicenseKey);
		LicenseProvider provider = (LicenseProvider)Activator.CreateInstance(
			typeof(PopupWindow).Assembly.GetType("EVSANO.DotAlert.License.EVSANOLicenseProvider"), true);
		Assert.Null(provider.GetLicense(new LicenseContext(), typeof(Form), null, false));
	}
}
