/*
 * Main runs every MultiLevelWatchdog call on one instance in a fixed order, so each printed code
 * shows how the library answers in that state: before Init, while stopped, while running, after a
 * reboot is armed, and after DeInit. The calls inside one WriteLine run left to right, in the
 * order they are printed.
 */
using System;
using System.Threading;
using Advantech.Win32.Driver;

/// <summary>
/// Runs each MultiLevelWatchdog call against the watchdog device and prints what it returned
/// (500 is success). The library shows a message box for Config while running and for a zero
/// event handle.
/// </summary>
class Example
{
	static void Main()
	{
		MultiLevelWatchdog wdt = new MultiLevelWatchdog();
		MLWatchdogStatus status = new MLWatchdogStatus();
		IntPtr hEvent = new AutoResetEvent(false).SafeWaitHandle.DangerousGetHandle();
		IntPtr hNone = IntPtr.Zero;
		bool flag = false;

		// No device is open yet, so the tests expect the invalid-handle code here, and again after
		// DeInit on the last line.
		Console.WriteLine("Strobe before Init: {0}", wdt.Strobe());
		Console.WriteLine("Init: {0}, PlatformBit: {1}", wdt.Init(), MultiLevelWatchdog.PlatformBit);
		// The tests expect Reboot to be refused with the not-running code until Enable has run.
		Console.WriteLine("Reboot while stopped: {0}", wdt.Reboot());
		status.m_IsDigitalOutputEnabled = 1;
		// Config and EnableDO come before Enable because the tests show both refused with the
		// running code once the watchdog is on.
		Console.WriteLine("Config: {0}, EnableDO(0): {1}", wdt.Config(ref status), wdt.EnableDO(0));
		Console.WriteLine("WaitInterrupEvent: {0}, with zero handle: {1}", wdt.WaitInterrupEvent(ref hEvent), wdt.WaitInterrupEvent(ref hNone));
		Console.WriteLine("Enable: {0}, IsEnabled: {1}", wdt.Enable(), wdt.IsEnabled);
		Console.WriteLine("Config while running: {0}, EnableDO while running: {1}", wdt.Config(ref status), wdt.EnableDO(1));
		Console.WriteLine("GetStatus: {0}, enabled {1}, digital output {2}, event {3}", wdt.GetStatus(ref status), status.m_bEnabled, status.m_IsDigitalOutputEnabled, status.m_hEvent);
		Thread.Sleep(1000);
		Console.WriteLine("ReadAlarm after 1 s without strobe: {0}, alarm {1}", wdt.ReadAlarm(ref flag), flag);
		// ClearAlarm runs before Strobe and ReadAlarm, so the flag printed last reflects the state
		// after the clear.
		Console.WriteLine("ClearAlarm: {0}, Strobe: {1}, ReadAlarm: {2}, alarm {3}", wdt.ClearAlarm(), wdt.Strobe(), wdt.ReadAlarm(ref flag), flag);
		Console.WriteLine("Disable: {0}, IsEnabled: {1}", wdt.Disable(), wdt.IsEnabled);
		Console.WriteLine("Enable: {0}, Reboot: {1}", wdt.Enable(), wdt.Reboot());
		Console.WriteLine("IsReadyToReboot: {0}, ready {1}", wdt.IsReadyToReboot(ref flag), flag);
		// Once Reboot has been armed, the tests expect both this Reboot and the Disable to return
		// the rebooting code.
		Console.WriteLine("Reboot again: {0}, Disable: {1}", wdt.Reboot(), wdt.Disable());
		Console.WriteLine("DeInit: {0}, Strobe after DeInit: {1}", wdt.DeInit(), wdt.Strobe());
	}
}
