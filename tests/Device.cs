using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Advantech.Win32.Driver;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test helpers: the device stand-in's settings and state, the forms' private controls, and a
/// message pump that closes the message boxes (and, when asked, the windows) a call opens.
/// </summary>
public abstract class DeviceTest
{
	protected const uint Max = 255, Min = 1;

	protected DeviceTest()
	{
		Environment.SetEnvironmentVariable("WDT_ALARM_MS", "900");
		ChipType("SYSTEM_LEVEL");
		Watchdog wdt = Opened(new Watchdog());
		wdt.Disable();
		wdt.DeInit();
		MultiLevelWatchdog ml = Opened(new MultiLevelWatchdog());
		ml.ClearAlarm();
		ml.DeInit();
	}

	protected static void ChipType(string type)
	{
		Environment.SetEnvironmentVariable("WDT_TYPE", type);
	}

	protected static T Opened<T>(T wdt) where T : CommFunction
	{
		Assert.Equal(500, wdt.Init());
		return wdt;
	}

	protected static T Field<T>(object owner, string name)
	{
		for (Type type = owner.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (field != null)
				return (T)field.GetValue(owner);
		}
		throw new MissingFieldException(name);
	}

	/// <summary>
	/// Runs the action and returns the text of each message box it showed and, with closeWindows,
	/// the type of each window it opened; all of them are closed.
	/// </summary>
	protected static List<string> Run(Action action, bool closeWindows = false)
	{
		List<string> seen = new List<string>();
		HashSet<Form> before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
		Timer timer = new Timer();
		timer.Interval = 50;
		timer.Tick += delegate
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
			{
				if (form.GetType().Name == "MessageBoxForm")
					seen.Add(Field<string>(form, "msgbox_text"));
				else if (closeWindows && form.Visible && !before.Contains(form))
					seen.Add(form.GetType().FullName);
				else
					continue;
				form.Close();
			}
		};
		timer.Start();
		try
		{
			action();
		}
		finally
		{
			timer.Dispose();
		}
		return seen;
	}

	protected static List<string> Click(Form form, string button)
	{
		return Run(Field<Button>(form, button).PerformClick);
	}
}
