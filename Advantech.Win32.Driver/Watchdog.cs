using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Advantech.Win32.Driver
{
	/// <summary>
	/// The watchdog chip the driver reports; it decides which timer spans a board offers, and the
	/// Intel ICH types also take a free timeout value.
	/// </summary>
	public enum WatchdogType
	{
		SYSTEM_LEVEL,
		NONPCI_TYPE,
		PCI_TYPE,
		Super_IO_1_TYPE,
		Super_IO_2_TYPE,
		INTEL_ICH_TYPE1,
		INTEL_ICH_TYPE2,
		INTEL_ICH_TYPE3,
		INTEL_ICH_TYPE4,
		INTEL_ICH_TYPE5,
		INTEL_ICH_TYPE6,
		INTEL_ICH_TYPE7,
	}

	public enum WatchdogMode
	{
		System      = 0,
		Application = 1,
	}

	/// <summary>
	/// ID 0 reads the largest free timeout, ID 1 the smallest and ID 2 the value itself; the
	/// value travels in Object[0].
	/// </summary>
	public struct FREETIMEOUT_CONFIG
	{
		public uint   ID;
		public uint[] Object;
	}

	/// <summary>
	/// Drives the single-level watchdog through the handle inherited from CommFunction. Every call
	/// returns 500 on success, and every driver failure is also shown to the user in a message box.
	/// </summary>
	public class Watchdog : CommFunction
	{
		static UInt32 IOCTL_WATCHDOG_ENABLE          = WDT_CTL_CODE(0x800);
		static UInt32 IOCTL_WATCHDOG_DISABLE         = WDT_CTL_CODE(0x801);
		static UInt32 IOCTL_WATCHDOG_STROBE          = WDT_CTL_CODE(0x802);
		static UInt32 IOCTL_WATCHDOG_REBOOT          = WDT_CTL_CODE(0x803);
		static UInt32 IOCTL_WATCHDOG_GET_STATUS      = WDT_CTL_CODE(0x804);
		static UInt32 IOCTL_WATCHDOG_SET_MODE        = WDT_CTL_CODE(0x805);
		static UInt32 IOCTL_WATCHDOG_GET_MODE        = WDT_CTL_CODE(0x806);
		static UInt32 IOCTL_WATCHDOG_GET_TYPE        = WDT_CTL_CODE(0x807);
		static UInt32 IOCTL_WATCHDOG_SET_TIMERSPAN   = WDT_CTL_CODE(0x808);
		static UInt32 IOCTL_WATCHDOG_GET_CONFIG      = WDT_CTL_CODE(0x809);
		static UInt32 IOCTL_WATCHDOG_SET_FREETIMEOUT = WDT_CTL_CODE(0x80A);

		[DllImport("kernel32.dll", SetLastError = true)]
		static extern bool DeviceIoControl(IntPtr hDevice, UInt32 dwIoControlCode, UInt32[] lpInBuffer, UInt32 nInBufferSize, [Out] UInt32[] lpOutBuffer, UInt32 nOutBufferSize, ref UInt32 lpBytesReturned, IntPtr lpOverlapped);

		static UInt32 WDT_CTL_CODE(UInt32 Function)
		{
			return ML_WDTIOCodeDef.CTL_CODE(ML_WDTIOCodeDef.FILE_DEVICE_UNKNOW, Function, ML_WDTIOCodeDef.METHOD_BUFFERED, ML_WDTIOCodeDef.FILE_ANY_ACCESS);
		}

		/// <summary>
		/// Sends one control code with optional input and output words.
		/// </summary>
		int Control(UInt32 IoControlCode, UInt32[] input, UInt32[] output, string name)
		{
			UInt32 BytesReturned = 0;
			string Err;

			if (handle == IntPtr.Zero)
			{
				return MultiLevelWatchdog.ADS_WATCHDOG_ERROR_INVALID_HANDLE;
			}
			if (!DeviceIoControl(handle, IoControlCode, input, input == null ? 0 : (UInt32)input.Length * 4, output, output == null ? 0 : (UInt32)output.Length * 4, ref BytesReturned, IntPtr.Zero))
			{
				Err = new Win32Exception(Marshal.GetLastWin32Error()).Message;
				MessageBox.Show(Err, "Library: WDT_" + name + "()", MessageBoxButtons.OK);
				return MultiLevelWatchdog.ADS_WATCHDOG_ERROR_DEUBG_CODE;
			}
			return MultiLevelWatchdog.ADS_WATCHDOG_ERROR_SUCCESS;
		}

		public int Enable()
		{
			return Control(IOCTL_WATCHDOG_ENABLE, null, null, "Enable");
		}

		public int Disable()
		{
			return Control(IOCTL_WATCHDOG_DISABLE, null, null, "Disable");
		}

		public int Strobe()
		{
			return Control(IOCTL_WATCHDOG_STROBE, null, null, "Strobe");
		}

		public int Reboot()
		{
			return Control(IOCTL_WATCHDOG_REBOOT, null, null, "Reboot");
		}

		/// <summary>
		/// Span 1 is the shortest entry of the board's list; the driver refuses a span the chip
		/// does not have.
		/// </summary>
		public int SetTimerSpan(uint span)
		{
			return Control(IOCTL_WATCHDOG_SET_TIMERSPAN, new UInt32[] { span }, null, "SetTimerSpan");
		}

		public int GetWDTConfig(ref FREETIMEOUT_CONFIG config)
		{
			return Control(IOCTL_WATCHDOG_GET_CONFIG, new UInt32[] { config.ID }, config.Object, "GetWDTConfig");
		}

		public int Set_FreetimeoutValue(ref FREETIMEOUT_CONFIG config)
		{
			return Control(IOCTL_WATCHDOG_SET_FREETIMEOUT, new UInt32[] { config.ID, config.Object[0] }, null, "Set_FreetimeoutValue");
		}

		public bool IsEnabled
		{
			get
			{
				UInt32[] enabled = new UInt32[1];
				Control(IOCTL_WATCHDOG_GET_STATUS, null, enabled, "IsEnabled");
				return enabled[0] != 0;
			}
		}

		public WatchdogMode Mode
		{
			get
			{
				UInt32[] mode = new UInt32[1];
				Control(IOCTL_WATCHDOG_GET_MODE, null, mode, "GetMode");
				return (WatchdogMode)mode[0];
			}
			set
			{
				Control(IOCTL_WATCHDOG_SET_MODE, new UInt32[] { (UInt32)value }, null, "SetMode");
			}
		}

		public WatchdogType Type
		{
			get
			{
				UInt32[] type = new UInt32[1];
				Control(IOCTL_WATCHDOG_GET_TYPE, null, type, "GetType");
				return (WatchdogType)type[0];
			}
		}
	}
}
