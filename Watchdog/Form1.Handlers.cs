using System;
using System.Globalization;
using Advantech.Win32.Driver;
using System.Windows.Forms;

namespace Watchdog
{
	/// <summary>
	/// The load and enable handlers that Form1's designer code wires.
	/// </summary>
	public partial class Form1
	{
		// The list order gives the span code: index 0 is span 1.
		private static readonly string[] TimerSpans = { "15 seconds", "45 seconds", "1 minute 15 seconds",
			"2 minutes 15 seconds", "3 minutes 15 seconds", "4 minutes 15 seconds", "5 minute 15 seconds",
			"10 minutes 15 seconds", "20 minutes 15 seconds", "30 minutes 15 seconds", "40 minute 15 seconds",
			"50 minutes 15 seconds", "1 hour 15 seconds", "2 hours 15 seconds" };

		private void Form1_Load(object sender, System.EventArgs e)
		{
			WDT1 = new Advantech.Win32.Driver.Watchdog();
			if (WDT1.Init() != MultiLevelWatchdog.ADS_WATCHDOG_ERROR_SUCCESS)
			{
				MessageBox.Show("Watchdog Init Error");
				return;
			}
			// A watchdog left running from an earlier session is stopped first.
			if (WDT1.IsEnabled)
				WDT1.Disable();

			WatchdogType type = WDT1.Type;
			int count = (type == WatchdogType.SYSTEM_LEVEL) ? 2 : (type == WatchdogType.PCI_TYPE) ? 14 : 6;
			for (int i = 0; i < count; i++)
				WdtTimerSpan.Items.Add(TimerSpans[i]);
			WdtTimerSpan.SelectedIndex = 0;

			WDT1.Mode = WatchdogMode.System;
			WDTMode = true;
			RBtnSystem.Checked = true;
			BtnReboot.Enabled = false;
			BtnStrobe.Enabled = false;

			// Only the Intel ICH types take a free timeout; ID 0 reads its maximum, ID 1 its minimum.
			SupportFreeTimeout = (type >= WatchdogType.INTEL_ICH_TYPE1);
			CkbFreetimeoutEnable.Visible = SupportFreeTimeout;
			TbxFreeTimeout.Visible = SupportFreeTimeout;
			if (SupportFreeTimeout)
			{
				FREETIMEOUT_CONFIG config = new FREETIMEOUT_CONFIG();
				config.Object = new uint[1];
				config.ID = 0;
				WDT1.GetWDTConfig(ref config);
				WDT_EC_MAX = config.Object[0];
				config.ID = 1;
				WDT1.GetWDTConfig(ref config);
				WDT_EC_MIN = config.Object[0];
			}
		}

		private void BtnEnable_Click(object sender, System.EventArgs e)
		{
			int ReturnCode;
			uint value;

			if (BtnEnable.Text == "&Disable")
			{
				WDT1.Disable();
				BtnEnable.Text = "&Enable";
				BtnReboot.Enabled = false;
				BtnStrobe.Enabled = false;
				return;
			}
			if (SupportFreeTimeout && CheckSupportFreeTimeout)
			{
				// Digits only, within the limits read at load.
				if (!UInt32.TryParse(TbxFreeTimeout.Text, NumberStyles.None, CultureInfo.InvariantCulture, out value) || (value < WDT_EC_MIN) || (value > WDT_EC_MAX))
				{
					MessageBox.Show(String.Format("Please enter integer between {0} and {1}", WDT_EC_MIN, WDT_EC_MAX));
					return;
				}
				FREETIMEOUT_CONFIG config = new FREETIMEOUT_CONFIG();
				config.ID = 2;
				config.Object = new uint[] { value };
				ReturnCode = WDT1.Set_FreetimeoutValue(ref config);
			}
			else
			{
				ReturnCode = WDT1.SetTimerSpan((uint)(WdtTimerSpan.SelectedIndex + 1));
			}
			if ((ReturnCode != MultiLevelWatchdog.ADS_WATCHDOG_ERROR_SUCCESS) || (WDT1.Enable() != MultiLevelWatchdog.ADS_WATCHDOG_ERROR_SUCCESS))
				return;
			BtnEnable.Text = "&Disable";
			BtnReboot.Enabled = true;
			// Strobing by hand is only for application mode.
			BtnStrobe.Enabled = !WDTMode;
		}
	}
}
