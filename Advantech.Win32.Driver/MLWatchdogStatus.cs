using System;
using System.Runtime.InteropServices;

namespace Advantech.Win32.Driver
{
	/// <summary>
	/// The status block sent to and read back from the multi-level watchdog driver. It holds only
	/// bytes, a ushort and a handle, so it stays blittable.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct MLWatchdogStatus
	{
		public byte   m_bEnabled;
		public byte   m_bReboot;
		public UInt16 m_usAlarmStatus;
		public IntPtr m_hEvent;
		public byte   m_IsDigitalOutputEnabled;
	}

	public enum MLWatchdogMode
	{
		WATCH_MODE_SYSTEM = 0,
	}
}
