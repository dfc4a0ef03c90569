/*
 * Drives the WatchdogExample.Form1 screen through its private controls and checks the effect
 * through a second Watchdog, device, that Show opens only after the form has loaded. Each test
 * chooses a chip type, shows the form, and works buttons through Run or Click so that any message
 * box is recorded and closed. Timing and reboot checks read the device through a separate
 * MultiLevelWatchdog handle.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Advantech.Win32.Driver;
using Microsoft.Win32;
using Xunit;

public class Form1Tests : DeviceTest
{
	/// <summary>
	/// Created under HKLM for one case and deleted in finally, so no case sees another case's keys;
	/// with false, a missing key is not an error.
	/// </summary>
	const string MultiLevelKey = @"Software\Advantech\AdvMultiLevelWatchdog", ServiceKey = @"System\CurrentControlSet\Services\AdvWatchdog";

	Watchdog device = new Watchdog();
	WatchdogExample.Form1 form = new WatchdogExample.Form1();

	void Show(string type)
	{
		ChipType(type);
		Assert.Empty(Run(form.Show));
		Assert.Equal(500, device.Init());
	}

	/// <summary>
	/// With no key, Main shows only the open-error box. With both keys, the multi-level screen is
	/// expected to appear before Form1, since Run lists box texts and window types in the order it
	/// closes them.
	/// </summary>
	[Theory]
	[InlineData("", "Open Watchdog Device Error!")]
	[InlineData(MultiLevelKey, "MLWDT_TEST.Form2")]
	[InlineData(ServiceKey, "WatchdogExample.Form1")]
	[InlineData(MultiLevelKey + "|" + ServiceKey, "MLWDT_TEST.Form2 WatchdogExample.Form1")]
	public void MainOpensTheScreenOfEachInstalledDriver(string keys, string opened)
	{
		MethodInfo main = typeof(WatchdogExample.Form1).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
		// RemoveEmptyEntries turns the empty case into no keys at all.
		foreach (string key in keys.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
			Registry.LocalMachine.CreateSubKey(key).Close();
		try
		{
			Assert.Equal(opened, string.Join(" ", Run(() => main.Invoke(null, null), true)));
		}
		finally
		{
			Registry.LocalMachine.DeleteSubKeyTree(MultiLevelKey, false);
			Registry.LocalMachine.DeleteSubKeyTree(ServiceKey, false);
		}
	}

	/// <summary>
	/// Chip types without free timeout expect both limit fields to stay 0; INTEL_ICH_TYPE7 expects
	/// the driver's 1 to 255.
	/// </summary>
	[Theory]
	[InlineData("SYSTEM_LEVEL", 2, 0u, 0u)]
	[InlineData("PCI_TYPE", 14, 0u, 0u)]
	[InlineData("INTEL_ICH_TYPE7", 6, Min, Max)]
	public void LoadStopsARunningWatchdogAndListsTheChipsSpans(string type, int spans, uint min, uint max)
	{
		ChipType(type);
		// This handle enables the watchdog and is closed, so the watchdog is already running when
		// the form loads and Load has to stop it.
		Watchdog earlier = Opened(new Watchdog());
		earlier.Enable();
		earlier.DeInit();
		Show(type);
		Assert.False(device.IsEnabled);
		Assert.Equal(spans, Field<ComboBox>(form, "WdtTimerSpan").Items.Count);
		Assert.Equal(0, Field<ComboBox>(form, "WdtTimerSpan").SelectedIndex);
		Assert.True(Field<RadioButton>(form, "RBtnSystem").Checked);
		Assert.Equal(WatchdogMode.System, device.Mode);
		Assert.Equal(new[] { min, max }, new[] { Field<uint>(form, "WDT_EC_MIN"), Field<uint>(form, "WDT_EC_MAX") });
		form.Close();
	}

	[Fact]
	public void LoadReportsADeviceThatDoesNotOpen()
	{
		// The test expects Init to fail for chip type none, so Load stops at its error box before
		// filling the span list.
		ChipType("none");
		Assert.Equal(new[] { "Watchdog Init Error" }, Run(form.Show));
		Assert.Empty(Field<ComboBox>(form, "WdtTimerSpan").Items);
		Run(form.Close);
	}

	[Fact]
	public void EnableSendsTheChosenSpanAndDisableUndoesIt()
	{
		Show("NONPCI_TYPE");
		Field<ComboBox>(form, "WdtTimerSpan").SelectedIndex = 5;
		Assert.Empty(Click(form, "BtnEnable"));
		Assert.True(device.IsEnabled);
		Assert.Equal("&Disable", Field<Button>(form, "BtnEnable").Text);
		Assert.True(Field<Button>(form, "BtnReboot").Enabled);
		// The form is in system mode, so Strobe stays locked even while running.
		Assert.False(Field<Button>(form, "BtnStrobe").Enabled);
		Assert.Empty(Click(form, "BtnEnable"));
		Assert.False(device.IsEnabled);
		Assert.Equal("&Enable", Field<Button>(form, "BtnEnable").Text);
		Assert.False(Field<Button>(form, "BtnReboot").Enabled);
		Assert.True(Field<ComboBox>(form, "WdtTimerSpan").Enabled);
		form.Close();
	}

	[Fact]
	public void FreeTimeoutIsCheckedAgainstTheDriversLimits()
	{
		Show("INTEL_ICH_TYPE1");
		Field<CheckBox>(form, "CkbFreetimeoutEnable").Checked = true;
		Assert.False(Field<ComboBox>(form, "WdtTimerSpan").Enabled);
		// Empty, non-digit, below 1 and above 255 each give the same box and leave the watchdog
		// off.
		foreach (string text in new[] { "", "12a", "0", "256" })
		{
			Field<TextBox>(form, "TbxFreeTimeout").Text = text;
			Assert.Equal(new[] { "Please enter integer between 1 and 255" }, Click(form, "BtnEnable"));
			Assert.False(device.IsEnabled);
		}
		Field<TextBox>(form, "TbxFreeTimeout").Text = "100";
		Assert.Empty(Click(form, "BtnEnable"));
		Assert.True(device.IsEnabled);
		FREETIMEOUT_CONFIG config = new FREETIMEOUT_CONFIG();
		config.ID = 2;
		config.Object = new uint[1];
		// ID 2 reads back the free timeout the form sent.
		Assert.Equal(500, device.GetWDTConfig(ref config));
		Assert.Equal(100u, config.Object[0]);
		form.Close();
	}

	[Fact]
	public void WatchModeIsWrittenAtOnceAfterAWarning()
	{
		Show("SYSTEM_LEVEL");
		Click(form, "BtnEnable");
		// Only the first switch, to application mode, is expected to warn, and both switches reach
		// the driver at once.
		string[] boxes = Run(() => Field<RadioButton>(form, "RBtnApplication").Checked = true).ToArray();
		Assert.True(Field<Button>(form, "BtnStrobe").Enabled);
		Assert.Contains("application-watch mode", Assert.Single(boxes));
		Assert.Equal(WatchdogMode.Application, device.Mode);
		Assert.Empty(Run(() => Field<RadioButton>(form, "RBtnSystem").Checked = true));
		Assert.Equal(WatchdogMode.System, device.Mode);
		form.Close();
	}

	[Fact]
	public void StrobeInApplicationModeHoldsOffTheAlarm()
	{
		MultiLevelWatchdog alarms = Opened(new MultiLevelWatchdog());
		bool alarm = true;
		Show("SYSTEM_LEVEL");
		Run(() => Field<RadioButton>(form, "RBtnApplication").Checked = true);
		Click(form, "BtnEnable");
		// Each wait is shorter than the 900 that DeviceTest puts in WDT_ALARM_MS, but together
		// they exceed it, so no alarm is expected only if the strobe resets the count.
		Thread.Sleep(600);
		Assert.Empty(Click(form, "BtnStrobe"));
		Thread.Sleep(600);
		alarms.ReadAlarm(ref alarm);
		Assert.False(alarm);
		form.Close();
	}

	[Fact]
	public void RebootArmsTheDriverAndLocksTheControls()
	{
		MultiLevelWatchdog reboot = Opened(new MultiLevelWatchdog());
		bool ready = true;
		Show("INTEL_ICH_TYPE2");
		Click(form, "BtnEnable");
		Assert.Empty(Click(form, "BtnReboot"));
		reboot.IsReadyToReboot(ref ready);
		Assert.False(ready);
		// The second argument names the control in a failure message.
		foreach (string name in new[] { "BtnReboot", "BtnStrobe", "BtnEnable", "RBtnSystem", "RBtnApplication", "WdtTimerSpan", "CkbFreetimeoutEnable", "TbxFreeTimeout" })
			Assert.False(Field<Control>(form, name).Enabled, name);
		form.Close();
	}

	[Fact]
	public void CloseDisablesThenReleasesTheDevice()
	{
		Show("PCI_TYPE");
		Click(form, "BtnEnable");
		Assert.Empty(Run(form.Close));
		Assert.False(device.IsEnabled);
		// A zero handle shows that CommFunction.DeInit ran after the Disable.
		Assert.Equal(IntPtr.Zero, Field<IntPtr>(Field<Watchdog>(form, "WDT1"), "handle"));
	}

	[Fact]
	public void WatchdogReportsWhatTheDriverRefuses()
	{
		Opened(device);
		int result = 0;
		// SYSTEM_LEVEL, set by the base constructor, is expected to refuse span 3 and accept span
		// 2; the refusal shows one box from Control.
		Assert.Single(Run(() => result = device.SetTimerSpan(3)));
		Assert.Equal(MultiLevelWatchdog.ADS_WATCHDOG_ERROR_DEUBG_CODE, result);
		Assert.Equal(500, device.SetTimerSpan(2));
		Assert.Equal(WatchdogType.SYSTEM_LEVEL, device.Type);
		Assert.Equal(500, device.DeInit());
		// After DeInit the handle is zero, so Enable fails before any driver call.
		Assert.Equal(MultiLevelWatchdog.ADS_WATCHDOG_ERROR_INVALID_HANDLE, device.Enable());
	}
}
