/*
 * Tests SharpWeather against the weather service run in this process on port 8085. They cover
 * wReader's parsing and units, the tooltip cut, and the tray context's menu commands. Settings
 * writes the registry before each context is built, as the context reads it then.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SharpWeather;
using Xunit;

public class WeatherTests
{
	/// <summary>
	/// The observation time the tests expect for Seoul.
	/// </summary>
	static readonly DateTime ObservedAt = new DateTime(2026, 12, 14, 3, 0, 0);

	/// <summary>
	/// Starts the weather service stand-in in this process (unless one already listens). HKLM
	/// can't be written here, as for a user who is not an administrator; HKCU is kept in the HOME
	/// of the tests' own that Tests.runsettings gives.
	/// </summary>
	static WeatherTests()
	{
		// Done in the static constructor, so it comes before every registry call of the tests.
		Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", "/dev/null/registry");
		// A background thread, so the endless listen loop does not keep the test process alive.
		// Its exceptions are swallowed, for example when the port is already taken.
		Thread service = new Thread(delegate() { try { WeatherService.Program.Main(new string[0]); } catch(Exception) {} });
		service.IsBackground = true;
		service.Start();
		// Polls up to 50 times at 100 ms, about five seconds, until a connection succeeds.
		for(int i=0;i<50;i++) {
			try { new TcpClient("localhost", 8085).Close(); break; }
			catch(SocketException) { Thread.Sleep(100); }
		}
	}

	/// <summary>
	/// Values not written here keep whatever an earlier test stored, such as the Options test's
	/// Update 30. ShowBaloon 0 keeps a new context from showing notices.
	/// </summary>
	static void Settings(string current, params string[] locations)
	{
		RegistryKey rk = Registry.CurrentUser.CreateSubKey("SOFTWARE\\weathervendor.example\\SharpWeather");
		rk.SetValue("Locations", locations);
		rk.SetValue("CurrentLocation", current);
		rk.SetValue("Units", "Metric");
		rk.SetValue("ShowBaloon", 0);
		rk.Close();
	}

	/// <summary>
	/// A right-click on the tray icon, then a click on the menu item at that index.
	/// </summary>
	static void Menu(WeatherApplicationContext context, int item)
	{
		ContextMenu menu = context.WeatherNotifyIcon.ContextMenu;
		// Raises Popup as a right-click would, so any handler preparing the menu runs before the
		// click. Indexes follow WeatherMainForm's menu: 0 Show my weather, 1 Forecast for, 4
		// Options.
		Ui.Call(menu, "OnPopup", EventArgs.Empty);
		menu.MenuItems[item].PerformClick();
	}

	static void Close(WeatherApplicationContext context)
	{
		// Disposes the tray icons by name, as Program.Main does.
		context.WeatherNotifyIcon.Dispose();
		context.WeatherNotifyText.Dispose();
		context.Dispose();
	}

	[Fact]
	public void wReader_ConvertsUnits_TakesNAas999_AndGivesNoDataForAnUnknownPlace()
	{
		// The service matches "seoul" ignoring case. It answers 404 for Atlantis, so that load
		// throws and the forecast keeps its no-data values.
		wLocation[] locs = { new wLocation("seoul"), new wLocation("New York"), new wLocation("Atlantis") };
		wForecast[] metric = wReader.GetForecasts(locs, wReader.urlUnits.Metric);
		wForecast[] standard = wReader.GetForecasts(locs, wReader.urlUnits.Standard);

		wCondition m = metric[0].CurrentCondition, s = standard[0].CurrentCondition;
		Assert.Equal(ObservedAt, m.Date);
		Assert.Equal("Cloudy", m.Text);
		Assert.Equal(26, m.Icon);
		Assert.Equal(BaroCast.rising, m.BaroDesc);
		Assert.Equal(new object[] { 5, 1019.3F, 60, 13, 16.1F }, new object[] { m.Temperature, m.BaroRead, m.Humidity, m.WindSpeed, m.Visibility });
		// Converted by the service: 5 °C × 9/5 + 32 = 41 °F; 1019.3 × 0.02953 ≈ 30.10 inHg; 13 /
		// 1.609344 ≈ 8 mph; 16.1 / 1.609344 ≈ 10.0 miles.
		Assert.Equal(new object[] { 41, 30.1F, 60, 8, 10F }, new object[] { s.Temperature, s.BaroRead, s.Humidity, s.WindSpeed, s.Visibility });

		Assert.Equal(999, metric[1].CurrentCondition.Humidity);
		// N/A stays N/A in standard units, so it becomes 999.
		Assert.Equal(999F, standard[1].CurrentCondition.Visibility);
		// −3 °C × 9/5 + 32 = 26.6, rounded to 27 °F.
		Assert.Equal(27, standard[1].CurrentCondition.Temperature);

		wCondition none = metric[2].CurrentCondition;
		// Year 1 is the default DateTime, which ucWeather shows as an empty date.
		Assert.Equal(new object[] { 1, -999, 48 }, new object[] { none.Date.Year, none.Temperature, none.Icon });
	}

	[Fact]
	public void Tooltip_IsCutToTheTrayLimit()
	{
		wCondition c = new wCondition();
		c.Temperature = 5;
		c.Text = new string('x', 100);
		// "5° " plus 100 characters is cut to 63.
		Assert.Equal(63, c.ToString().Length);
		Assert.StartsWith("5° x", c.ToString());
	}

	[Fact]
	public void Start_ShowsTheCurrentPlacesConditionInTheTray_AndRedrawsReleaseTheOldIcons()
	{
		Settings("London", "Seoul", "London");
		WeatherApplicationContext context = new WeatherApplicationContext();
		Assert.Equal("8° Light Rain", context.WeatherNotifyIcon.Text);
		Assert.Equal("8° Light Rain", context.WeatherNotifyText.Text);

		// Each redraw makes two icon handles; kept, they cost about 2.5 KB a redraw.
		Func<long> memory = delegate { GC.Collect(); GC.WaitForPendingFinalizers(); GC.Collect(); return Process.GetCurrentProcess().WorkingSet64; };
		// Warms up first, then 10000 redraws must grow the working set by less than 10 MB. Leaking
		// 2.5 KB a redraw would add about 25 MB.
		for(int i=0;i<5000;i++) Ui.Call(context, "ShowIcons");
		long before = memory();
		for(int i=0;i<10000;i++) Ui.Call(context, "ShowIcons");
		Assert.InRange(memory() - before, long.MinValue, 10L << 20);
		Close(context);
	}

	[Fact]
	public void ShowMyWeather_ShowsANoticePerPlace_WithNoDataWhereThereIsNone()
	{
		Settings("Seoul", "Seoul", "Atlantis");
		WeatherApplicationContext context = new WeatherApplicationContext();
		Menu(context, 0);

		ArrayList notices = (ArrayList)Ui.Field(Ui.Field(context, "notyWindow"), "IMFormList");
		// The last two notices, in the order of the locations: Seoul, then Atlantis.
		Form seoul = (Form)notices[notices.Count - 2], atlantis = (Form)notices[notices.Count - 1];
		// The float is joined in the current culture, as the notice text is.
		Assert.Equal("5°\nBarometer: " + 1019.3F + " rising\nHumidity: 60%\nWind: 13 km/h\nVisibility: " + 16.1F + " km", Ui.Field(seoul, "TitleMessage"));
		Assert.Equal("Seoul\n" + ObservedAt, Ui.Field(seoul, "Message"));
		Assert.Equal("No data", Ui.Field(atlantis, "TitleMessage"));
		Assert.Equal("Atlantis", Ui.Field(atlantis, "Message"));
		foreach(Form f in notices.ToArray()) f.Close();
		Close(context);
	}

	[Fact]
	public void Options_OkWritesTheSettings_AndTheNextOptionsFormReadsThemBack()
	{
		Settings("Seoul", "Seoul");
		WeatherApplicationContext context = new WeatherApplicationContext();
		Menu(context, 4);
		WeatherMainForm form = WeatherMainForm.Me;
		// OK trims " London " and drops the empty lines, leaving Paris and London.
		form.txtLocations.Text = "Paris" + Environment.NewLine + " London " + Environment.NewLine + Environment.NewLine;
		form.txtCurrLocation.Text = "London";
		form.cbUnits.SelectedItem = "Standard";
		form.nudUpdate.Value = 30;
		form.nudHoldTime.Value = 5;
		form.chkShowBaloon.Checked = true;
		form.btnOK.PerformClick();
		// Closing a form that was shown without a dialog disposes it.
		Assert.True(form.IsDisposed);

		Menu(context, 4);
		WeatherMainForm next = WeatherMainForm.Me;
		Assert.NotSame(form, next);
		Assert.Equal(new string[] { "Paris", "London" }, Array.ConvertAll(next.Locations, delegate(wLocation l) { return l.ToString(); }));
		Assert.Equal("London", next.currLocation.ToString());
		Assert.Equal(wReader.urlUnits.Standard, next.units);
		Assert.Equal(new object[] { 30, 5, true }, new object[] { next.update, next.holdtime, next.showBaloon });
		next.Close();
		Close(context);
	}

	[Fact]
	public void ForecastFor_ShowsTheChosenLocationsWeather_AfterTheOptionsWereClosed()
	{
		Settings("Seoul", "Seoul", "New York");
		WeatherApplicationContext context = new WeatherApplicationContext();
		// Two Options forms are opened and closed first; Find must still list the locations after
		// they are disposed.
		for(int i=0;i<2;i++) {
			Menu(context, 4);
			WeatherMainForm.Me.btnOK.PerformClick();
		}
		Menu(context, 1);
		Find find = (Find)Ui.Field(context, "find");
		// Index 1 is New York; btnFind reads the combo box's text.
		find.cbLocation.SelectedIndex = 1;
		find.btnFind.PerformClick();

		ucWeather w = find.weather;
		// The humidity and visibility given as N/A show as label16's "No data".
		Assert.Equal(new string[] { "New York", "-3°", "Snow", "1011 steady", "No data", "19 km/h", "No data" },
			new string[] { w.label1.Text, w.label2.Text, w.label3.Text, w.label7.Text, w.label9.Text, w.label14.Text, w.label11.Text });
		find.Close();
		Close(context);
	}
}
