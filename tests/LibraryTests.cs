/*
 * Runs MultiLevelWatchdog directly against the device, one open instance per test, and checks each
 * call's code and the status block it reads back. The timing tests depend on the WDT_ALARM_MS
 * value set by DeviceTest, and refusals that show a box are wrapped in Run.
 */
using System;
using System.Threading;
using Advantech.Win32.Driver;
using Xunit;

public class LibraryTests : DeviceTest
{
	MultiLevelWatchdog wdt;

	/// <summary>
	/// xUnit builds a new instance per test, so the base constructor resets the device before this
	/// handle opens.
	/// </summary>
	public LibraryTests()
	{
		wdt = Opened(new MultiLevelWatchdog());
	}

	MLWatchdogStatus Status()
	{
		MLWatchdogStatus status = new MLWatchdogStatus();
		Assert.Equal(500, wdt.GetStatus(ref status));
		return status;
	}

	[Fact]
	public void EnableAndDisableShowInTheStatus()
	{
		Assert.Equal(500, wdt.Enable());
		Assert.True(wdt.IsEnabled);
		Assert.Equal(1, Status().m_bEnabled);
		Assert.Equal(500, wdt.Disable());
		Assert.False(wdt.IsEnabled);
		Assert.Equal(0, Status().m_bEnabled);
	}

	[Fact]
	public void StrobeHoldsOffTheAlarm()
	{
		bool alarm = true;
		wdt.Enable();
		// Each 600 ms wait stays under the 900 in WDT_ALARM_MS, but together they exceed it, so a
		// false flag shows that the strobe reset the count.
		Thread.Sleep(600);
		Assert.Equal(500, wdt.Strobe());
		Thread.Sleep(600);
		Assert.Equal(500, wdt.ReadAlarm(ref alarm));
		Assert.False(alarm);
	}

	[Fact]
	public void AlarmIsReadAndCleared()
	{
		bool alarm = false;
		wdt.Enable();
		// 1300 ms is past the 900 in WDT_ALARM_MS with no strobe, so the alarm is expected to be
		// set.
		Thread.Sleep(1300);
		Assert.Equal(500, wdt.ReadAlarm(ref alarm));
		Assert.True(alarm);
		Assert.Equal(500, wdt.ClearAlarm());
		wdt.ReadAlarm(ref alarm);
		Assert.False(alarm);
	}

	[Fact]
	public void RebootNeedsARunningWatchdogAndIsArmedOnce()
	{
		bool ready = false;
		Assert.Equal(MultiLevelWatchdog.ADS_WATCHDOG_ERROR_WDT_NOTRUNNING, wdt.Reboot());
		wdt.Enable();
		Assert.Equal(500, wdt.Reboot());
		Assert.Equal(500, wdt.IsReadyToReboot(ref ready));
		Assert.False(ready);
		// An armed reboot is expected to refuse a second Reboot and a Disable.
		Assert.Equal(MultiLevelWatchdog.ADS_WATCHDOG_ERROR_WDT_REBOOTTING, wdt.Reboot());
		Assert.Equal(MultiLevelWatchdog.ADS_WATCHDOG_ERROR_WDT_REBOOTTING, wdt.Disable());
	}

	[Fact]
	public void ConfigIsTakenOnlyWhileStopped()
	{
		MLWatchdogStatus config = new MLWatchdogStatus();
		config.m_IsDigitalOutputEnabled = 1;
		Assert.Equal(500, wdt.Config(ref config));
		Assert.Equal(1, Status().m_IsDigitalOutputEnabled);
		wdt.Enable();
		config.m_IsDigitalOutputEnabled = 0;
		int result = 0;
		// The refusal both shows this box and returns the running code, and the value set before
		// Enable remains in the status.
		Assert.Equal(new[] { "Not Config because already running!" }, Run(() => result = wdt.Config(ref config)));
		Assert.Equal(MultiLevelWatchdog.ADS_WATCHDOG_ERROR_WDT_RUNNING, result);
		Assert.Equal(1, Status().m_IsDigitalOutputEnabled);
	}

	[Fact]
	public void InterruptEventHandleIsHandedToTheDriver()
	{
		IntPtr none = IntPtr.Zero, hEvent = new IntPtr(0x1234);
		int result = 0;
		// A zero event handle is refused with a box and the invalid-handle code; a non-zero one is
		// expected back unchanged in m_hEvent.
		Assert.Single(Run(() => result = wdt.WaitInterrupEvent(ref none)));
		Assert.Equal(MultiLevelWatchdog.ADS_WATCHDOG_ERROR_INVALID_HANDLE, result);
		Assert.Equal(500, wdt.WaitInterrupEvent(ref hEvent));
		Assert.Equal(hEvent, Status().m_hEvent);
	}

	[Fact]
	public void DigitalOutputChangesOnlyWhileStopped()
	{
		Assert.Equal(500, wdt.EnableDO(1));
		Assert.Equal(1, Status().m_IsDigitalOutputEnabled);
		wdt.Enable();
		Assert.Equal(MultiLevelWatchdog.ADS_WATCHDOG_ERROR_WDT_RUNNING, wdt.EnableDO(0));
		Assert.Equal(1, Status().m_IsDigitalOutputEnabled);
	}

	[Fact]
	public void PlatformBitFollowsTheProcess()
	{
		Assert.Equal(Environment.Is64BitProcess ? "x64" : "x86", MultiLevelWatchdog.PlatformBit);
	}

	[Fact]
	public void EveryCallIsRefusedWithoutAnOpenDevice()
	{
		MultiLevelWatchdog closed = new MultiLevelWatchdog();
		MLWatchdogStatus status = new MLWatchdogStatus();
		IntPtr hEvent = new IntPtr(1);
		bool flag = false;
		Assert.Equal(500, wdt.DeInit());
		// The calls run in array order; the last one uses wdt after its DeInit, so it too meets a
		// zero handle.
		foreach (int result in new[] { closed.Enable(), closed.Disable(), closed.Strobe(), closed.Reboot(), closed.GetStatus(ref status), closed.ReadAlarm(ref flag), closed.ClearAlarm(), closed.Config(ref status), closed.WaitInterrupEvent(ref hEvent), closed.EnableDO(1), closed.IsReadyToReboot(ref flag), closed.DeInit(), wdt.Strobe() })
			Assert.Equal(MultiLevelWatchdog.ADS_WATCHDOG_ERROR_INVALID_HANDLE, result);
		Assert.False(closed.IsEnabled);
	}
}
