using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives Windows Forms from a test: pumps the message loop, reads the alerts' own fields and
/// raises their mouse events as the mouse would.
/// </summary>
static class Ui
{
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

	/// <summary>Pumps messages until the condition holds or the time runs out; returns the condition.</summary>
	public static bool Pump(Func<bool> done, int ms)
	{
		Stopwatch w = Stopwatch.StartNew();
		while(!done() && w.ElapsedMilliseconds < ms) Application.DoEvents();
		return done();
	}

	public static object Field(object o, string name)
	{
		return o.GetType().GetField(name, Any).GetValue(o);
	}

	public static void Call(object o, string name, params object[] args)
	{
		o.GetType().GetMethod(name, Any).Invoke(o, args);
	}

	/// <summary>Raises OnMouseDown or OnMouseUp of the form with a left click at x, y.</summary>
	public static void Mouse(Form f, string on, int x, int y)
	{
		Call(f, on, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
	}
}
