/*
 * Opens each of the two other screens against the device and follows one full session through its
 * buttons: multi-level Form2 through enable, strobe, an armed reboot and close, and the
 * Watchdog.Form1 screen through a span, application mode and a free timeout. The extern alias
 * Screen reaches Watchdog.Form1 through its own assembly reference.
 */
extern alias Screen;
using System.Windows.Forms;
using Advantech.Win32.Driver;
using Xunit;

public class ScreenTests : DeviceTest
{
	[Fact]
	public void Form2EnablesStrobesAndArmsAReboot()
	{
		MultiLevelWatchdog device = Opened(new MultiLevelWatchdog());
		MLWDT_TEST.Form2 form = new MLWDT_TEST.Form2();
		bool ready = true;
		Assert.Empty(Run(form.Show));
		Assert.False(Field<Button>(form, "BtnStrobe").Enabled);
		Assert.Empty(Click(form, "BtnEnable"));
		Assert.True(device.IsEnabled);
		Assert.Equal("&Disable", Field<Button>(form, "BtnEnable").Text);
		Assert.Empty(Click(form, "BtnStrobe"));
		Assert.Empty(Click(form, "BtnReboot"));
		device.IsReadyToReboot(ref ready);
		Assert.False(ready);
		Assert.False(Field<Button>(form, "BtnEnable").Enabled || Field<Button>(form, "BtnStrobe").Enabled || Field<Button>(form, "BtnReboot").Enabled);
		// With the reboot armed, closing is expected to fail its Disable, so the box appears and
		// the watchdog keeps running.
		Assert.Equal(new[] { "Watchdog Disable Error" }, Run(form.Close));
		Assert.True(device.IsEnabled);
	}

	[Fact]
	public void OtherWatchdogScreenEnablesWithSpanOrFreeTimeout()
	{
		ChipType("INTEL_ICH_TYPE4");
		Watchdog device = Opened(new Watchdog());
		Screen::Watchdog.Form1 form = new Screen::Watchdog.Form1();
		Assert.Empty(Run(form.Show));
		Assert.True(Field<CheckBox>(form, "CkbFreetimeoutEnable").Visible);
		Field<ComboBox>(form, "WdtTimerSpan").SelectedIndex = 5;
		Assert.Empty(Click(form, "BtnEnable"));
		Assert.True(device.IsEnabled);
		Assert.Equal("&Disable", Field<Button>(form, "BtnEnable").Text);
		// Switching to application mode shows one warning box, and Strobe becomes usable.
		Assert.Single(Run(() => Field<RadioButton>(form, "RBtnApplication").Checked = true));
		Assert.True(Field<Button>(form, "BtnStrobe").Enabled);
		// This click disables, so the free-timeout attempts below start from a stopped watchdog.
		Assert.Empty(Click(form, "BtnEnable"));
		Field<CheckBox>(form, "CkbFreetimeoutEnable").Checked = true;
		Field<TextBox>(form, "TbxFreeTimeout").Text = "x";
		// INTEL_ICH_TYPE4 is expected to report limits 1 and 255, so the non-digit text is
		// rejected.
		Assert.Equal(new[] { "Please enter integer between 1 and 255" }, Click(form, "BtnEnable"));
		Field<TextBox>(form, "TbxFreeTimeout").Text = "42";
		Assert.Empty(Click(form, "BtnEnable"));
		Assert.True(device.IsEnabled);
		Assert.Empty(Run(form.Close));
		Assert.False(device.IsEnabled);
	}
}
