/*
 * Wraps a watchdog timer driver that is reached through DeviceIoControl on the handle inherited
 * from CommFunction. ML_WDTIOCodeDef builds the control codes. Each MultiLevelWatchdog member that
 * talks to the driver first checks that handle for zero, optionally marshals an MLWatchdogStatus
 * into an unmanaged buffer, issues one control code, reads the buffer back and frees it. Disable
 * and Reboot first ask IsReadyToReboot, Reboot also asks GetStatus, and Config and EnableDO refuse
 * while IsEnabled reports a running timer. Methods return integer codes where 500 means success,
 * and a failed driver call shows a modal message box and returns 1500.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;      //使用DLLimport所需的命名空间

namespace Advantech.Win32.Driver
{
	/// <summary>
	/// Holds the I/O control codes sent to the watchdog driver, all built once by CTL_CODE with an
	/// unknown device type, buffered transfer and any-access rights.
	/// </summary>
	class ML_WDTIOCodeDef
	{
		/// <summary>
		/// Buffered method and any-access are both 0, so only the device type and function number
		/// contribute bits to each code.
		/// </summary>
		internal const UInt32 METHOD_BUFFERED = 0;
		internal const UInt32 FILE_ANY_ACCESS = 0;
		internal const UInt32 FILE_DEVICE_UNKNOW = 0x9C40;

		/// <summary>
		/// Packs the standard Windows control-code layout: device type in bits 31-16, access in
		/// bits 15-14, function in bits 13-2, method in bits 1-0. Fields are not masked, so a
		/// function above 0xFFF would spill into the access bits.
		/// </summary>
		internal static UInt32 CTL_CODE(UInt32 DeviceType, UInt32 Function, UInt32 Method, UInt32 Access)
		{
			return ((DeviceType) << 16) | ((Access) << 14) | ((Function) << 2) | (Method);
		}

		/// <summary>
		/// Worked example: 0x9C40 &lt;&lt; 16 = 0x9C400000 and 0xF10 &lt;&lt; 2 = 0x3C40, so the
		/// enable code is 0x9C403C40. Each following function number adds 4, giving 0x9C403C44 for
		/// disable.
		/// </summary>
		public static UInt32 IOCTL_WDT_ENABLE          = CTL_CODE(FILE_DEVICE_UNKNOW, 0xF10, METHOD_BUFFERED, FILE_ANY_ACCESS);
		public static UInt32 IOCTL_WDT_DISABLE         = CTL_CODE(FILE_DEVICE_UNKNOW, 0xF11, METHOD_BUFFERED, FILE_ANY_ACCESS);
		public static UInt32 IOCTL_WDT_CFG             = CTL_CODE(FILE_DEVICE_UNKNOW, 0xF12, METHOD_BUFFERED, FILE_ANY_ACCESS);
		public static UInt32 IOCTL_WDT_GET_INFO        = CTL_CODE(FILE_DEVICE_UNKNOW, 0xF13, METHOD_BUFFERED, FILE_ANY_ACCESS);
		public static UInt32 IOCTL_WDT_STROBE          = CTL_CODE(FILE_DEVICE_UNKNOW, 0xF14, METHOD_BUFFERED, FILE_ANY_ACCESS);
		public static UInt32 IOCTL_WDT_REBOOT          = CTL_CODE(FILE_DEVICE_UNKNOW, 0xF15, METHOD_BUFFERED, FILE_ANY_ACCESS);
		public static UInt32 IOCTL_WDT_GET_REBOOTINFO  = CTL_CODE(FILE_DEVICE_UNKNOW, 0xF16, METHOD_BUFFERED, FILE_ANY_ACCESS);
		public static UInt32 IOCTL_WDT_ENABLE_WDTDO    = CTL_CODE(FILE_DEVICE_UNKNOW, 0xF17, METHOD_BUFFERED, FILE_ANY_ACCESS);

		/// <summary>
		/// The alarm and interrupt codes continue the same numbering, 0xF18 to 0xF1A, and differ
		/// only in the function field.
		/// </summary>
		public static UInt32 IOCTL_WDT_READ_ALARM      = CTL_CODE(FILE_DEVICE_UNKNOW, 0xF18, METHOD_BUFFERED, FILE_ANY_ACCESS);
		public static UInt32 IOCTL_WDT_CLEAR_ALARM     = CTL_CODE(FILE_DEVICE_UNKNOW, 0xF19, METHOD_BUFFERED, FILE_ANY_ACCESS);
		public static UInt32 IOCTL_WDT_INTERRUPT_EVENT = CTL_CODE(FILE_DEVICE_UNKNOW, 0xF1A, METHOD_BUFFERED, FILE_ANY_ACCESS);

	}

	public class MultiLevelWatchdog : CommFunction
	{
		/// <summary>
		/// Byte flags matching the byte-sized boolean fields of MLWatchdogStatus, such as
		/// m_bEnabled and m_bReboot.
		/// </summary>
		const byte TRUE  = 1;
		const byte FALSE = 0;

		/// <summary>
		/// Methods here report success with ADS_WATCHDOG_ERROR_SUCCESS (500), not with this 0, so
		/// callers must compare against 500.
		/// </summary>
		public const int   WDT_SUCCESS               = 0;
		public const int   WDT_DevErrorCode          = 500;
		public const int   ADS_WATCHDOG_ERROR_SUCCESS             = 500;
		public const int   ADS_WATCHDOG_ERROR_INITFAILED          = 501;
		public const int   ADS_WATCHDOG_ERROR_DEINITFAILED        = 502;
		public const int   ADS_WATCHDOG_ERROR_INVALID_HANDLE      = 503;
		public const int   ADS_WATCHDOG_ERROR_INVALID_PARAMETER   = 504;
		public const int   ADS_WATCHDOG_ERROR_WDT_RUNNING         = 505;
		public const int   ADS_WATCHDOG_ERROR_WDT_NOTRUNNING      = 506;
		public const int   ADS_WATCHDOG_ERROR_WDT_REBOOTTING      = 507;
	
		/// <summary>
		/// Returned by every method whose DeviceIoControl call fails, after the Win32 error text
		/// has been shown.
		/// </summary>
		public const int   ADS_WATCHDOG_ERROR_DEUBG_CODE          = 1500;
	
		/// <summary>
		/// Both constants equal 1. MemoryAllocateFailed is what the allocation checks return, so a
		/// caller cannot tell these two results apart by value.
		/// </summary>
		public const int   DrvErrorCode              = 1;
		public const int   MemoryAllocateFailed      = 1;
		public const int   CreateFileFailed          = 26;

		/// <summary>
		/// Cache of the last answer from the IsEnabled getter. It is kept when a status query
		/// fails.
		/// </summary>
		protected bool    m_IsEnabled;
		protected bool    m_bDOInvalid;
		protected UInt32  m_nLevel;

		/// <summary>
		/// SetLastError = true makes the runtime save the error code of this call, which is what
		/// lets Marshal.GetLastWin32Error report the driver failure in every method below.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		static extern bool DeviceIoControl(IntPtr hDevice, UInt32 dwIoControlCode, IntPtr lpInBuffer, UInt32 nInBufferSize, [Out] IntPtr lpOutBuffer, UInt32 nOutBufferSize, ref UInt32 lpBytesReturned, IntPtr lpOverlapped);

		protected MLWatchdogMode i_WatchdogMode        = MLWatchdogMode.WATCH_MODE_SYSTEM;

		/// <summary>
		/// The Win32 sentinel -1 for a failed handle. A zero handle is rejected separately by the
		/// zero checks in each method, and Config compares the handle against this value.
		/// </summary>
		public IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

		/// <summary>
		/// Starts in system watch mode at level 1 with both flags cleared. No driver call is made
		/// here.
		/// </summary>
		public MultiLevelWatchdog()
			: base()
		{
			i_WatchdogMode  = MLWatchdogMode.WATCH_MODE_SYSTEM;
			m_IsEnabled     = false;
			m_bDOInvalid    = false;
			m_nLevel        = 1;
		}

		/// <summary>
		/// Sends the enable code with no input or output buffer. Success only means the driver
		/// accepted the request.
		/// </summary>
		public int Enable()
		{
			
			bool    result = false;
			UInt32  BytesReturned = 0;
			string Err;

			if (handle == IntPtr.Zero)
			{
				return ADS_WATCHDOG_ERROR_INVALID_HANDLE;
			}
			result = DeviceIoControl(handle, ML_WDTIOCodeDef.IOCTL_WDT_ENABLE, IntPtr.Zero, 0, IntPtr.Zero, 0, ref BytesReturned, IntPtr.Zero);
			if (!result)
			{
				Err = new Win32Exception(Marshal.GetLastWin32Error()).Message;
				MessageBox.Show(Err,"Library: WDT_Enable()",MessageBoxButtons.OK);
				return ADS_WATCHDOG_ERROR_DEUBG_CODE;
			}

			return ADS_WATCHDOG_ERROR_SUCCESS;
		}

		/// <summary>
		/// Refuses with 507 while the driver reports a pending reboot. Otherwise it sends the
		/// disable code with an output buffer sized for one MLWatchdogStatus, which is read back
		/// and freed after the call.
		/// </summary>
		public int Disable()
		{
			bool            result = false;
			UInt32          BytesReturned = 0;
			bool            ready;
			MLWatchdogStatus wdtStatus;
			IntPtr pStatus;
			string          Err;

			if (handle == IntPtr.Zero)
			{
				return ADS_WATCHDOG_ERROR_INVALID_HANDLE;
			}
			ready = false;
			// The return code of IsReadyToReboot is not checked. Only the ready flag, preset to
			// false, decides, so a failed query also yields 507.
			IsReadyToReboot(ref ready);
			if(ready == false)
			{
				return ADS_WATCHDOG_ERROR_WDT_REBOOTTING;
			}
			wdtStatus = new MLWatchdogStatus();
			pStatus = Marshal.AllocHGlobal(Marshal.SizeOf(wdtStatus));
			if(pStatus.Equals(null))
			{
				return MemoryAllocateFailed;	//Memory allocate failed
			}
			result = DeviceIoControl(handle, ML_WDTIOCodeDef.IOCTL_WDT_DISABLE, IntPtr.Zero, 0, pStatus, (UInt32)Marshal.SizeOf(wdtStatus), ref BytesReturned, IntPtr.Zero);
			if(!result)
			{
				Marshal.FreeHGlobal(pStatus);
				Err = new Win32Exception(Marshal.GetLastWin32Error()).Message;
				MessageBox.Show(Err, "Library: WDT_Disable()", MessageBoxButtons.OK);
				return ADS_WATCHDOG_ERROR_DEUBG_CODE;
			}

			wdtStatus = (MLWatchdogStatus)Marshal.PtrToStructure(pStatus, typeof(MLWatchdogStatus));
			Marshal.FreeHGlobal(pStatus);

			return ADS_WATCHDOG_ERROR_SUCCESS;
		}

		/// <summary>
		/// Checks in order: handle, pending reboot (507), then whether the timer runs (506). Only
		/// then does it send the reboot code with no buffers.
		/// </summary>
		public int Reboot()
		{
			bool    result = false;
			UInt32  BytesReturned = 0;
			bool    ready;
			MLWatchdogStatus wdtStatus;
			string Err;

			if (handle == IntPtr.Zero)
			{
				return ADS_WATCHDOG_ERROR_INVALID_HANDLE;
			}
			ready = false;
			IsReadyToReboot(ref ready);
			if(ready == false)
			{
				return ADS_WATCHDOG_ERROR_WDT_REBOOTTING;
			}

			wdtStatus = new MLWatchdogStatus();

			// GetStatus fills wdtStatus from the driver. If it fails, the freshly constructed
			// struct keeps its default, and m_bEnabled is then tested as the driver left it or as
			// constructed.
			GetStatus(ref wdtStatus);
			if (wdtStatus.m_bEnabled == 0)
			{ 
				return ADS_WATCHDOG_ERROR_WDT_NOTRUNNING;
			}

			wdtStatus.m_bReboot = 1;

			result = DeviceIoControl(handle, ML_WDTIOCodeDef.IOCTL_WDT_REBOOT, IntPtr.Zero, 0, IntPtr.Zero, 0, ref BytesReturned, IntPtr.Zero);

			if (!result)
			{
				Err = new Win32Exception(Marshal.GetLastWin32Error()).Message;
				MessageBox.Show(Err, "Library: WDT_Reboot()", MessageBoxButtons.OK);
				return ADS_WATCHDOG_ERROR_DEUBG_CODE;
			}
			return ADS_WATCHDOG_ERROR_SUCCESS;
		}

		/// <summary>
		/// Sends the strobe code with no buffers, which a caller repeats to keep a running watchdog
		/// from expiring.
		/// </summary>
		public int Strobe()
		{
			
			bool     result = false;
			UInt32  BytesReturned = 0;
			string Err;
			if (handle == IntPtr.Zero)
			{
				return ADS_WATCHDOG_ERROR_INVALID_HANDLE;
			}

			result = DeviceIoControl(handle, ML_WDTIOCodeDef.IOCTL_WDT_STROBE, IntPtr.Zero, 0, IntPtr.Zero, 0, ref BytesReturned, IntPtr.Zero);
			if (!result)
			{
				Err =new Win32Exception(Marshal.GetLastWin32Error()).Message;
				MessageBox.Show(Err, "Library: WDT_Strobe()", MessageBoxButtons.OK);
				return ADS_WATCHDOG_ERROR_DEUBG_CODE;
			}

			return ADS_WATCHDOG_ERROR_SUCCESS;
		}

		/// <summary>
		/// Queries the driver on each read rather than trusting the cache. A zero handle forces
		/// false, and a failed query returns the previous cached value.
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				MLWatchdogStatus wdtStatus;

				if (handle == IntPtr.Zero)
				{
					m_IsEnabled = false;
					return false;
				}
				wdtStatus = new MLWatchdogStatus();

				if (GetStatus(ref wdtStatus) == ADS_WATCHDOG_ERROR_SUCCESS)
				{
					if (wdtStatus.m_bEnabled > 0)
						m_IsEnabled = true;
					else
						m_IsEnabled = false;
				}
				return m_IsEnabled;
			}
		}

		/// <summary>
		/// The caller's struct is copied into the unmanaged buffer first, so any fields the driver
		/// does not write come back unchanged. The buffer is read back before the success check,
		/// and the finally block frees it on both paths.
		/// </summary>
		public int GetStatus(ref MLWatchdogStatus wdtStatus)
		{
			bool result = false;
			UInt32 BytesReturned;
			IntPtr pStatus;
			string Err;

			if (handle == IntPtr.Zero)
			{
				return ADS_WATCHDOG_ERROR_INVALID_HANDLE;
			}

			BytesReturned = 0;
			pStatus = Marshal.AllocHGlobal(Marshal.SizeOf(wdtStatus));
			if (pStatus.Equals(null))
			{
				return MemoryAllocateFailed;	//Memory allocate failed
			}
			Marshal.StructureToPtr(wdtStatus, pStatus, false);
			try
			{
				result = DeviceIoControl(handle, ML_WDTIOCodeDef.IOCTL_WDT_GET_INFO, IntPtr.Zero, 0, pStatus, (UInt32)Marshal.SizeOf(wdtStatus), ref BytesReturned, IntPtr.Zero);
				wdtStatus = (MLWatchdogStatus)Marshal.PtrToStructure(pStatus, typeof(MLWatchdogStatus));
				if (!result)
				{
					Err = new Win32Exception(Marshal.GetLastWin32Error()).Message;
					MessageBox.Show(Err, "Library: WDT_GetStatus()", MessageBoxButtons.OK);
					return ADS_WATCHDOG_ERROR_DEUBG_CODE;
				}
			}
			finally
			{
				Marshal.FreeHGlobal(pStatus);
			}
			return ADS_WATCHDOG_ERROR_SUCCESS;
		}

		/// <summary>
		/// IsAlarm becomes true when the driver's m_usAlarmStatus is nonzero. It is assigned from
		/// the buffer before the call's result is examined.
		/// </summary>
		public int ReadAlarm(ref bool IsAlarm)
		{
			bool result = false;
			UInt32 BytesReturned = 0;
			MLWatchdogStatus wdtStatus;
			IntPtr pStatus;
			string Err;
			
			if (handle == IntPtr.Zero)
			{
				return ADS_WATCHDOG_ERROR_INVALID_HANDLE;
			}

			wdtStatus = new MLWatchdogStatus();
			pStatus = Marshal.AllocHGlobal(Marshal.SizeOf(wdtStatus));
			if (pStatus.Equals(null))
			{
				return MemoryAllocateFailed;	//Memory allocate failed
			}
			Marshal.StructureToPtr(wdtStatus, pStatus, false);
			IsAlarm = false;
			result = DeviceIoControl(handle, ML_WDTIOCodeDef.IOCTL_WDT_READ_ALARM, IntPtr.Zero, 0, pStatus, (UInt32)Marshal.SizeOf(wdtStatus), ref BytesReturned,IntPtr.Zero);
			wdtStatus = (MLWatchdogStatus)Marshal.PtrToStructure(pStatus, typeof(MLWatchdogStatus));
			Marshal.FreeHGlobal(pStatus);
			if (wdtStatus.m_usAlarmStatus > 0)
				IsAlarm = true;
			else
				IsAlarm = false;

			if (!result)
			{
				Err = new Win32Exception(Marshal.GetLastWin32Error()).Message;
				MessageBox.Show(Err, "Library: WDT_ReadAlarm()", MessageBoxButtons.OK);
				return ADS_WATCHDOG_ERROR_DEUBG_CODE;
			}

			return ADS_WATCHDOG_ERROR_SUCCESS;
		}

		/// <summary>
		/// Sends the clear-alarm code with no buffers. A later ReadAlarm call is what shows whether
		/// the alarm status dropped to zero.
		/// </summary>
		public int ClearAlarm()
		{
			bool result = false;
			UInt32 BytesReturned = 0;
			string Err;

			if (handle == IntPtr.Zero)
			{
				return ADS_WATCHDOG_ERROR_INVALID_HANDLE;
			}

			result = DeviceIoControl(handle, ML_WDTIOCodeDef.IOCTL_WDT_CLEAR_ALARM, IntPtr.Zero, 0, IntPtr.Zero, 0, ref BytesReturned, IntPtr.Zero);
			if (!result)
			{
				Err = new Win32Exception(Marshal.GetLastWin32Error()).Message;
				MessageBox.Show(Err, "Library: WDT_ClearAlarm()", MessageBoxButtons.OK);
				return ADS_WATCHDOG_ERROR_DEUBG_CODE;
			}
			return ADS_WATCHDOG_ERROR_SUCCESS;
		}

		/// <summary>
		/// Passes the caller's settings to the driver as input only, so nothing is written back
		/// into WDTInputStatus. Configuration is refused with 505 while IsEnabled reports the timer
		/// as running.
		/// </summary>
		public int Config(ref MLWatchdogStatus WDTInputStatus)
		{
			bool result = false;
			UInt32 BytesReturned = 0;
			IntPtr pStatus;
			string Err;

			if (handle == IntPtr.Zero)
			{
				return ADS_WATCHDOG_ERROR_INVALID_HANDLE;
			}
			if (handle == INVALID_HANDLE_VALUE)
			{
				MessageBox.Show("handle = INVALID_HANDLE_VALUE", "Library: WDT_Config()", MessageBoxButtons.OK);
				
			}
			// IsEnabled issues its own status query here, so a failed query can produce its own
			// message box before this check.
			if (this.IsEnabled == true) 
			{
				MessageBox.Show("Not Config because already running!", "Library: WDT_Config()", MessageBoxButtons.OK);
				return ADS_WATCHDOG_ERROR_WDT_RUNNING;
			}

			pStatus = Marshal.AllocHGlobal(Marshal.SizeOf(WDTInputStatus));
			Marshal.StructureToPtr(WDTInputStatus, pStatus, true);
			if (pStatus.Equals(null))
			{
				return MemoryAllocateFailed;	//Memory allocate failed
			}
			try
			{
				result = DeviceIoControl(handle, ML_WDTIOCodeDef.IOCTL_WDT_CFG, pStatus, (UInt32)Marshal.SizeOf(WDTInputStatus), IntPtr.Zero, 0, ref BytesReturned, IntPtr.Zero);
				if (!result)
				{
					Err = new Win32Exception(Marshal.GetLastWin32Error()).Message;
					MessageBox.Show(Err, "Library: WDT_Config()", MessageBoxButtons.OK);
					return ADS_WATCHDOG_ERROR_DEUBG_CODE;
				}
			}
			finally
			{
				Marshal.FreeHGlobal(pStatus);
			}
			return ADS_WATCHDOG_ERROR_SUCCESS;
		}

		/// <summary>
		/// Hands a caller-created event handle to the driver inside m_hEvent of an input-only
		/// status buffer. A zero event handle is rejected with 503 before any driver call.
		/// </summary>
		public int WaitInterrupEvent(ref IntPtr EventHandle)
		{
			bool result = false;
			UInt32 BytesReturned = 0;
			MLWatchdogStatus wdtStatus;
			IntPtr pStatus;
			string Err;

			if (handle == IntPtr.Zero)
			{
				return ADS_WATCHDOG_ERROR_INVALID_HANDLE;
			}
			if (EventHandle == IntPtr.Zero)
			{
				MessageBox.Show("WaitInterrupEvent : EventHandle == IntPtr.Zero");
				return ADS_WATCHDOG_ERROR_INVALID_HANDLE;
			}

			wdtStatus = new MLWatchdogStatus();
			wdtStatus.m_hEvent = EventHandle;
			pStatus = Marshal.AllocHGlobal(Marshal.SizeOf(wdtStatus));
			Marshal.StructureToPtr(wdtStatus, pStatus, true);
			if (pStatus.Equals(null))
			{
				return MemoryAllocateFailed;	//Memory allocate failed
			}

			result = DeviceIoControl(handle, ML_WDTIOCodeDef.IOCTL_WDT_INTERRUPT_EVENT, pStatus, (UInt32)Marshal.SizeOf(wdtStatus), IntPtr.Zero, 0, ref BytesReturned, IntPtr.Zero);
			Marshal.FreeHGlobal(pStatus);
			if (!result)
			{
				Err = new Win32Exception(Marshal.GetLastWin32Error()).Message;
				MessageBox.Show(Err, "Library: WDT_WaitInterrupEvent()", MessageBoxButtons.OK);
				return ADS_WATCHDOG_ERROR_DEUBG_CODE;
			}
			return ADS_WATCHDOG_ERROR_SUCCESS;
		}

		/// <summary>
		/// Stores bEnable in m_IsDigitalOutputEnabled, leaves the other fields at their defaults,
		/// and sends the struct as input. This is allowed only while the timer is not running.
		/// </summary>
		public int EnableDO(byte bEnable)
		{
			bool result = false;
			UInt32 BytesReturned = 0;
			MLWatchdogStatus wdtStatus;
			IntPtr pStatus;
			string Err;

			if (handle == IntPtr.Zero)
			{
				return ADS_WATCHDOG_ERROR_INVALID_HANDLE;
			}

			if (this.IsEnabled == true)
			{
				return ADS_WATCHDOG_ERROR_WDT_RUNNING;
			}

			wdtStatus = new MLWatchdogStatus();
			wdtStatus.m_IsDigitalOutputEnabled = bEnable;
			pStatus = Marshal.AllocHGlobal(Marshal.SizeOf(wdtStatus));
			Marshal.StructureToPtr(wdtStatus, pStatus, true);
			if (pStatus.Equals(null))
			{
				return MemoryAllocateFailed;	//Memory allocate failed
			}
			try
			{
				result = DeviceIoControl(handle, ML_WDTIOCodeDef.IOCTL_WDT_ENABLE_WDTDO, pStatus, (UInt32)Marshal.SizeOf(wdtStatus), IntPtr.Zero, 0, ref BytesReturned,IntPtr.Zero);
			}
			finally
			{
				Marshal.FreeHGlobal(pStatus);
			}
			
			if (!result)
			{
				Err = new Win32Exception(Marshal.GetLastWin32Error()).Message;
				MessageBox.Show(Err, "Library: WDT_EnableDO()", MessageBoxButtons.OK);
				return ADS_WATCHDOG_ERROR_DEUBG_CODE;
			}

			return ADS_WATCHDOG_ERROR_SUCCESS;
		}

		/// <summary>
		/// Sets ready to false when the driver's m_bReboot is nonzero and to true otherwise. The
		/// flag is assigned before the result check, so it comes from the buffer even when the call
		/// fails.
		/// </summary>
		public int IsReadyToReboot(ref bool ready)
		{
			bool result = false;
			UInt32 BytesReturned = 0;
			MLWatchdogStatus wdtStatus;
			IntPtr pStatus;
			string Err;

			if (handle == IntPtr.Zero)
			{
				return ADS_WATCHDOG_ERROR_INVALID_HANDLE;
			}
			wdtStatus = new MLWatchdogStatus();
			pStatus = Marshal.AllocHGlobal(Marshal.SizeOf(wdtStatus));
			if (pStatus.Equals(null))
			{
				return MemoryAllocateFailed;	//Memory allocate failed
			}
			Marshal.StructureToPtr(wdtStatus, pStatus, false);
			try
			{
				result = DeviceIoControl(handle, ML_WDTIOCodeDef.IOCTL_WDT_GET_REBOOTINFO, IntPtr.Zero, 0, pStatus, (UInt32)Marshal.SizeOf(wdtStatus), ref BytesReturned, IntPtr.Zero);
				wdtStatus = (MLWatchdogStatus)Marshal.PtrToStructure(pStatus, typeof(MLWatchdogStatus));
				if (wdtStatus.m_bReboot > 0)
					ready = false;
				else
					ready = true;

			}
			finally
			{
				Marshal.FreeHGlobal(pStatus);
			}

			if (!result)
			{
				Err = new Win32Exception(Marshal.GetLastWin32Error()).Message;
				MessageBox.Show(Err, "Library: WDT_IsReadyToReboot()", MessageBoxButtons.OK);
				return ADS_WATCHDOG_ERROR_DEUBG_CODE;
			}
			return ADS_WATCHDOG_ERROR_SUCCESS;
		}		

		/// <summary>
		/// Reports the bitness of the running process, not of the operating system: an 8-byte
		/// IntPtr gives "x64" and anything else "x86".
		/// </summary>
		public static String PlatformBit
		{
			get 
			{
				if (IntPtr.Size == 8)
					return "x64";
				else
					return "x86";
			}
        }
    }
}
