using System;
using System.Runtime.InteropServices;

namespace Advantech.Win32.Driver
{
	/// <summary>
	/// Holds the handle of the watchdog device that every driver call goes through. Init opens
	/// the device and DeInit closes it; while no device is open the handle stays IntPtr.Zero.
	/// </summary>
	public class CommFunction
	{
		const UInt32 GENERIC_READ  = 0x80000000;
		const UInt32 GENERIC_WRITE = 0x40000000;
		const UInt32 OPEN_EXISTING = 3;

		protected IntPtr handle;

		[DllImport("kernel32.dll", SetLastError = true)]
		static extern IntPtr CreateFile(string lpFileName, UInt32 dwDesiredAccess, UInt32 dwShareMode, IntPtr lpSecurityAttributes, UInt32 dwCreationDisposition, UInt32 dwFlagsAndAttributes, IntPtr hTemplateFile);

		[DllImport("kernel32.dll", SetLastError = true)]
		static extern bool CloseHandle(IntPtr hObject);

		public CommFunction()
		{
			handle = IntPtr.Zero;
		}

		public int Init()
		{
			IntPtr hDevice = CreateFile("\\\\.\\AdvWatchdog", GENERIC_READ | GENERIC_WRITE, 0, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
			if (hDevice == new IntPtr(-1))
			{
				return MultiLevelWatchdog.CreateFileFailed;
			}
			handle = hDevice;
			return MultiLevelWatchdog.ADS_WATCHDOG_ERROR_SUCCESS;
		}

		public int DeInit()
		{
			if (handle == IntPtr.Zero)
			{
				return MultiLevelWatchdog.ADS_WATCHDOG_ERROR_INVALID_HANDLE;
			}
			if (!CloseHandle(handle))
			{
				return MultiLevelWatchdog.ADS_WATCHDOG_ERROR_DEINITFAILED;
			}
			handle = IntPtr.Zero;
			return MultiLevelWatchdog.ADS_WATCHDOG_ERROR_SUCCESS;
		}
	}
}
