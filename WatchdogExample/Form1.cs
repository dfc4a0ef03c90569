/*
 * Drives an Advantech watchdog timer from a single form. Main picks which form to open from
 * registry keys, and Form1_Load initialises the shared Watchdog object, turns it off if it is
 * already running, fills the span list by watchdog type and reads the free-timeout limits. The
 * Enable button then switches the watchdog on and off, first programming either a listed span or a
 * typed free timeout. Strobe and Reboot act on the running watchdog, and the mode radios switch
 * between system and application watching. Control states and the Enable button's caption follow
 * whether the watchdog runs, and closing the form disables and de-initialises it.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Advantech.Win32.Driver;
using Microsoft.Win32;
using System.Text.RegularExpressions;

#endregion

namespace WatchdogExample
{
    /// <summary>
    /// Summary description for Form1.
    /// </summary>
    public class Form1 : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button BtnReboot;
        private System.Windows.Forms.Button BtnStrobe;
        private System.Windows.Forms.Button BtnEnable;
        private System.Windows.Forms.ComboBox WdtTimerSpan;
        private System.Windows.Forms.GroupBox GBWatchMode;
        private System.Windows.Forms.RadioButton RBtnSystem;
        private System.Windows.Forms.RadioButton RBtnApplication;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox CkbFreetimeoutEnable;
        private System.Windows.Forms.TextBox TbxFreeTimeout;
        /// <summary>
        /// Upper bound for a typed free timeout, read from the driver in Form1_Load with config ID
        /// 0 and used in BtnEnable_Click's range check and error text.
        /// </summary>
        private uint WDT_EC_MAX;
        /// <summary>
        /// Lower bound for a typed free timeout, read with config ID 1; it stays 0 unless the
        /// watchdog type supports free timeouts.
        /// </summary>
        private uint WDT_EC_MIN;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Set in Form1_Load only for the INTEL_ICH types; it gates the free-timeout path in
        /// BtnEnable_Click.
        /// </summary>
        private Boolean SupportFreeTimeout = false;
        /// <summary>
        /// Mirrors the free-timeout checkbox; when true, Enable programs the typed value instead of
        /// the listed span.
        /// </summary>
        private Boolean CheckSupportFreeTimeout = false;

        /// <summary>
        /// True for system mode and false for application mode, kept in step with WDT1.Mode by the
        /// load and radio handlers.
        /// </summary>
        private bool WDTMode = false;
        /// <summary>
        /// The one Watchdog instance shared by every handler; Form1_Load must run Init on it before
        /// the other calls.
        /// </summary>
        Watchdog WDT1 = new Watchdog();
        /// <summary>
        /// Every driver return code is compared against this value to decide between the error
        /// message and the success path.
        /// </summary>
        int Success = MultiLevelWatchdog.ADS_WATCHDOG_ERROR_SUCCESS;

        //
        // Constructor
        //
        public Form1()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only a managed dispose releases the designer's component container; the base class
            // handles the rest in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.BtnReboot = new System.Windows.Forms.Button();
            this.BtnStrobe = new System.Windows.Forms.Button();
            this.BtnEnable = new System.Windows.Forms.Button();
            this.WdtTimerSpan = new System.Windows.Forms.ComboBox();
            this.GBWatchMode = new System.Windows.Forms.GroupBox();
            this.RBtnSystem = new System.Windows.Forms.RadioButton();
            this.RBtnApplication = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.CkbFreetimeoutEnable = new System.Windows.Forms.CheckBox();
            this.TbxFreeTimeout = new System.Windows.Forms.TextBox();
            this.GBWatchMode.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(8, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(136, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Watchdog Timer Span:";
            // 
            // BtnReboot
            // 
            this.BtnReboot.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BtnReboot.Location = new System.Drawing.Point(216, 182);
            this.BtnReboot.Name = "BtnReboot";
            this.BtnReboot.Size = new System.Drawing.Size(75, 23);
            this.BtnReboot.TabIndex = 7;
            this.BtnReboot.Text = "&Reboot";
            this.BtnReboot.Click += new System.EventHandler(this.BtnReboot_Click);
            // 
            // BtnStrobe
            // 
            this.BtnStrobe.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BtnStrobe.Location = new System.Drawing.Point(112, 182);
            this.BtnStrobe.Name = "BtnStrobe";
            this.BtnStrobe.Size = new System.Drawing.Size(75, 23);
            this.BtnStrobe.TabIndex = 6;
            this.BtnStrobe.Text = "&Strobe";
            this.BtnStrobe.Click += new System.EventHandler(this.BtnStrobe_Click);
            // 
            // BtnEnable
            // 
            this.BtnEnable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BtnEnable.Location = new System.Drawing.Point(16, 182);
            this.BtnEnable.Name = "BtnEnable";
            this.BtnEnable.Size = new System.Drawing.Size(75, 23);
            this.BtnEnable.TabIndex = 5;
            this.BtnEnable.Text = "&Enable";
            this.BtnEnable.Click += new System.EventHandler(this.BtnEnable_Click);
            // 
            // WdtTimerSpan
            // 
            this.WdtTimerSpan.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.WdtTimerSpan.Location = new System.Drawing.Point(160, 8);
            this.WdtTimerSpan.Name = "WdtTimerSpan";
            this.WdtTimerSpan.Size = new System.Drawing.Size(136, 21);
            this.WdtTimerSpan.TabIndex = 1;
            this.WdtTimerSpan.SelectedIndexChanged += new System.EventHandler(this.WdtTimerSpan_SelectedIndexChanged);
            // 
            // GBWatchMode
            // 
            this.GBWatchMode.Controls.Add(this.RBtnSystem);
            this.GBWatchMode.Controls.Add(this.RBtnApplication);
            this.GBWatchMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.GBWatchMode.Location = new System.Drawing.Point(8, 57);
            this.GBWatchMode.Name = "GBWatchMode";
            this.GBWatchMode.Size = new System.Drawing.Size(288, 56);
            this.GBWatchMode.TabIndex = 2;
            this.GBWatchMode.TabStop = false;
            this.GBWatchMode.Text = "Watch Mode";
            // 
            // RBtnSystem
            // 
            this.RBtnSystem.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RBtnSystem.Location = new System.Drawing.Point(16, 25);
            this.RBtnSystem.Name = "RBtnSystem";
            this.RBtnSystem.Size = new System.Drawing.Size(80, 16);
            this.RBtnSystem.TabIndex = 3;
            this.RBtnSystem.TabStop = true;
            this.RBtnSystem.Text = "System";
            this.RBtnSystem.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // RBtnApplication
            // 
            this.RBtnApplication.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RBtnApplication.Location = new System.Drawing.Point(152, 25);
            this.RBtnApplication.Name = "RBtnApplication";
            this.RBtnApplication.Size = new System.Drawing.Size(80, 16);
            this.RBtnApplication.TabIndex = 4;
            this.RBtnApplication.TabStop = true;
            this.RBtnApplication.Text = "Application";
            this.RBtnApplication.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.RBtnApplication.CheckedChanged += new System.EventHandler(this.RBtnApplication_CheckedChanged);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(8, 126);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(288, 48);
            this.label2.TabIndex = 8;
            this.label2.Text = "NOTES: When watchdog is enabled, clicking the Reboot button watchdog will reset" +
                " CPU when timeout.  "+
                "        Strobe button can only be used in application mode.";
            // 
            // CkbFreetimeoutEnable
            // 
            this.CkbFreetimeoutEnable.AutoSize = true;
            this.CkbFreetimeoutEnable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.CkbFreetimeoutEnable.Location = new System.Drawing.Point(10, 33);
            this.CkbFreetimeoutEnable.Name = "CkbFreetimeoutEnable";
            this.CkbFreetimeoutEnable.Size = new System.Drawing.Size(118, 17);
            this.CkbFreetimeoutEnable.TabIndex = 9;
            this.CkbFreetimeoutEnable.Text = "Free Timeout Value";
            this.CkbFreetimeoutEnable.UseVisualStyleBackColor = true;
            this.CkbFreetimeoutEnable.CheckedChanged += new System.EventHandler(this.CkbFreetimeoutEnable_CheckedChanged);
            // 
            // TbxFreeTimeout
            // 
            this.TbxFreeTimeout.Location = new System.Drawing.Point(160, 35);
            this.TbxFreeTimeout.Name = "TbxFreeTimeout";
            this.TbxFreeTimeout.Size = new System.Drawing.Size(100, 21);
            this.TbxFreeTimeout.TabIndex = 10;
            // 
            // Form1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(304, 213);
            this.Controls.Add(this.TbxFreeTimeout);
            this.Controls.Add(this.CkbFreetimeoutEnable);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.GBWatchMode);
            this.Controls.Add(this.WdtTimerSpan);
            this.Controls.Add(this.BtnEnable);
            this.Controls.Add(this.BtnStrobe);
            this.Controls.Add(this.BtnReboot);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Name = "Form1";
            this.Text = "Watchdog Example";
            this.Closed += new System.EventHandler(this.Form1_Closed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.GBWatchMode.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region The main entry point for the application
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // All three keys are opened read-only and are only tested for null, so a key found
            // here selects which form runs.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Services\\AdvWatchdog", false);
            RegistryKey rkMLWDTx64 = Registry.LocalMachine.OpenSubKey("Software\\Advantech\\AdvMultiLevelWatchdog", false);
            RegistryKey rkMLWDTx86 = Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\Advantech\\AdvMultiLevelWatchdog", false);
            
            // Stays false only when none of the three keys exist, which leads to the error box at
            // the end.
            Boolean isOpenDevice = false;

            // Either multi-level key, under the native or the 32-bit-on-64-bit registry view,
            // selects the multi-level test form.
            if((rkMLWDTx64 != null) || (rkMLWDTx86 != null)) 
            {
                isOpenDevice = true;
                // Application.Run blocks until that form closes, so when the service key also
                // exists, Form1 opens only afterwards.
                Application.Run(new MLWDT_TEST.Form2());
            }
            if (rk != null) 
            {
                isOpenDevice = true;
                // The single-level form runs whenever the AdvWatchdog service key exists, whether
                // or not Form2 ran first.
                Application.Run(new Form1());
            }

            if (isOpenDevice == false) 
            {
                MessageBox.Show("Open Watchdog Device Error!", "Error", MessageBoxButtons.OK);
            }
        }
        #endregion

        private void Form1_Load(object sender, System.EventArgs e)
        {
            // Init must succeed before any other Watchdog call; on failure the method returns with
            // an empty span list and System not yet selected.
            int ReturnCode = WDT1.Init();
            if (ReturnCode != Success)
            {
                MessageBox.Show("Watchdog Init Error");
                return;
            }
            // A watchdog left running is turned off so the form starts with the Enable caption
            // matching the hardware state.
            if (WDT1.IsEnabled == true)
            {
                ReturnCode = WDT1.Disable();
                if (ReturnCode != Success) MessageBox.Show("Watchdog Disable Error");
            }
            // The span list depends on the watchdog type; the position of an item, not its text,
            // is what BtnEnable_Click sends to the driver.
            if (WDT1.Type == WatchdogType.SYSTEM_LEVEL)
            {
                WdtTimerSpan.Items.Add("15 seconds");
                WdtTimerSpan.Items.Add("45 seconds");
                WdtTimerSpan.SelectedIndex = 0;
            }
            else if (WDT1.Type == WatchdogType.NONPCI_TYPE)
            {
                WdtTimerSpan.Items.Add("15 seconds");
                WdtTimerSpan.Items.Add("45 seconds");
                WdtTimerSpan.Items.Add("1 minute 15 seconds");
                WdtTimerSpan.Items.Add("2 minutes 15 seconds");
                WdtTimerSpan.Items.Add("3 minutes 15 seconds");
                WdtTimerSpan.Items.Add("4 minutes 15 seconds");
                WdtTimerSpan.SelectedIndex = 0;
            }
            else if (WDT1.Type == WatchdogType.PCI_TYPE)
            {
                // PCI types offer the longest list, fourteen entries, so indices up to 13 can
                // reach SetTimerSpan as values up to 14.
                WdtTimerSpan.Items.Add("15 seconds");
                WdtTimerSpan.Items.Add("45 seconds");
                WdtTimerSpan.Items.Add("1 minute 15 seconds");
                WdtTimerSpan.Items.Add("2 minutes 15 seconds");
                WdtTimerSpan.Items.Add("3 minutes 15 seconds");
                WdtTimerSpan.Items.Add("4 minutes 15 seconds");
                WdtTimerSpan.Items.Add("5 minute 15 seconds");
                WdtTimerSpan.Items.Add("10 minutes 15 seconds");
                WdtTimerSpan.Items.Add("20 minutes 15 seconds");
                WdtTimerSpan.Items.Add("30 minutes 15 seconds");
                WdtTimerSpan.Items.Add("40 minute 15 seconds");
                WdtTimerSpan.Items.Add("50 minutes 15 seconds");
                WdtTimerSpan.Items.Add("1 hour 15 seconds");
                WdtTimerSpan.Items.Add("2 hours 15 seconds");
                WdtTimerSpan.SelectedIndex = 0;

            }
            else if (WDT1.Type == WatchdogType.Super_IO_1_TYPE)
            {
                WdtTimerSpan.Items.Add("15 seconds");
                WdtTimerSpan.Items.Add("45 seconds");
                WdtTimerSpan.Items.Add("1 minute 15 seconds");
                WdtTimerSpan.Items.Add("2 minutes 15 seconds");
                WdtTimerSpan.Items.Add("3 minutes 15 seconds");
                WdtTimerSpan.Items.Add("4 minutes 15 seconds");
                WdtTimerSpan.SelectedIndex = 0;
            }
            else if (WDT1.Type == WatchdogType.Super_IO_2_TYPE)
            {
                WdtTimerSpan.Items.Add("15 seconds");
                WdtTimerSpan.Items.Add("45 seconds");
                WdtTimerSpan.Items.Add("1 minute 15 seconds");
                WdtTimerSpan.Items.Add("2 minutes 15 seconds");
                WdtTimerSpan.Items.Add("3 minutes 15 seconds");
                WdtTimerSpan.Items.Add("4 minutes 15 seconds");
                WdtTimerSpan.SelectedIndex = 0;
            }            
            else if (WDT1.Type == WatchdogType.INTEL_ICH_TYPE1)
            {
                // For the INTEL_ICH types the free-timeout controls take the form's Enabled state,
                // and the flag opens the typed-timeout path.
                TbxFreeTimeout.Visible = this.Enabled;
                CkbFreetimeoutEnable.Visible = this.Enabled;
                SupportFreeTimeout = true;
                WdtTimerSpan.Items.Add("15 seconds");
                WdtTimerSpan.Items.Add("45 seconds");
                WdtTimerSpan.Items.Add("1 minute 15 seconds");
                WdtTimerSpan.Items.Add("2 minutes 15 seconds");
                WdtTimerSpan.Items.Add("3 minutes 15 seconds");
                WdtTimerSpan.Items.Add("4 minutes 15 seconds");
                WdtTimerSpan.SelectedIndex = 0;
            }
            else if (WDT1.Type == WatchdogType.INTEL_ICH_TYPE2)
            {
                TbxFreeTimeout.Visible = this.Enabled;
                CkbFreetimeoutEnable.Visible = this.Enabled;
                SupportFreeTimeout = true;
                WdtTimerSpan.Items.Add("15 seconds");
                WdtTimerSpan.Items.Add("45 seconds");
                WdtTimerSpan.Items.Add("1 minute 15 seconds");
                WdtTimerSpan.Items.Add("2 minutes 15 seconds");
                WdtTimerSpan.Items.Add("3 minutes 15 seconds");
                WdtTimerSpan.Items.Add("4 minutes 15 seconds");
                WdtTimerSpan.SelectedIndex = 0;
            }
            else if (WDT1.Type == WatchdogType.INTEL_ICH_TYPE3)
            {
                TbxFreeTimeout.Visible = this.Enabled;
                CkbFreetimeoutEnable.Visible = this.Enabled;
                SupportFreeTimeout = true;
                WdtTimerSpan.Items.Add("15 seconds");
                WdtTimerSpan.Items.Add("45 seconds");
                WdtTimerSpan.Items.Add("1 minute 15 seconds");
                WdtTimerSpan.Items.Add("2 minutes 15 seconds");
                WdtTimerSpan.Items.Add("3 minutes 15 seconds");
                WdtTimerSpan.Items.Add("4 minutes 15 seconds");
                WdtTimerSpan.SelectedIndex = 0;
            }
            else if (WDT1.Type == WatchdogType.INTEL_ICH_TYPE4)
            {
                TbxFreeTimeout.Visible = this.Enabled;
                CkbFreetimeoutEnable.Visible = this.Enabled;
                SupportFreeTimeout = true;
                WdtTimerSpan.Items.Add("15 seconds");
                WdtTimerSpan.Items.Add("45 seconds");
                WdtTimerSpan.Items.Add("1 minute 15 seconds");
                WdtTimerSpan.Items.Add("2 minutes 15 seconds");
                WdtTimerSpan.Items.Add("3 minutes 15 seconds");
                WdtTimerSpan.Items.Add("4 minutes 15 seconds");
                WdtTimerSpan.SelectedIndex = 0;
            }
            else if (WDT1.Type == WatchdogType.INTEL_ICH_TYPE5)
            {
                TbxFreeTimeout.Visible = this.Enabled;
                CkbFreetimeoutEnable.Visible = this.Enabled;
                SupportFreeTimeout = true;
                WdtTimerSpan.Items.Add("15 seconds");
                WdtTimerSpan.Items.Add("45 seconds");
                WdtTimerSpan.Items.Add("1 minute 15 seconds");
                WdtTimerSpan.Items.Add("2 minutes 15 seconds");
                WdtTimerSpan.Items.Add("3 minutes 15 seconds");
                WdtTimerSpan.Items.Add("4 minutes 15 seconds");
                WdtTimerSpan.SelectedIndex = 0;
            }
            else if (WDT1.Type == WatchdogType.INTEL_ICH_TYPE6)
            {
                TbxFreeTimeout.Visible = this.Enabled;
                CkbFreetimeoutEnable.Visible = this.Enabled;
                SupportFreeTimeout = true;
                WdtTimerSpan.Items.Add("15 seconds");
                WdtTimerSpan.Items.Add("45 seconds");
                WdtTimerSpan.Items.Add("1 minute 15 seconds");
                WdtTimerSpan.Items.Add("2 minutes 15 seconds");
                WdtTimerSpan.Items.Add("3 minutes 15 seconds");
                WdtTimerSpan.Items.Add("4 minutes 15 seconds");
                WdtTimerSpan.SelectedIndex = 0;
            }
            else if (WDT1.Type == WatchdogType.INTEL_ICH_TYPE7)
            {
                TbxFreeTimeout.Visible = this.Enabled;
                CkbFreetimeoutEnable.Visible = this.Enabled;
                SupportFreeTimeout = true;
                WdtTimerSpan.Items.Add("15 seconds");
                WdtTimerSpan.Items.Add("45 seconds");
                WdtTimerSpan.Items.Add("1 minute 15 seconds");
                WdtTimerSpan.Items.Add("2 minutes 15 seconds");
                WdtTimerSpan.Items.Add("3 minutes 15 seconds");
                WdtTimerSpan.Items.Add("4 minutes 15 seconds");
                WdtTimerSpan.SelectedIndex = 0;
            }

            // Defaults match the System radio set below; span 1 is the same value the first list
            // entry gives at index 0.
            WDT1.Mode = WatchdogMode.System;
            ReturnCode = WDT1.SetTimerSpan(1);
            BtnReboot.Enabled = false;
            BtnStrobe.Enabled = false;
            RBtnSystem.Checked = true;
           
            // Limits are read only for types that set SupportFreeTimeout; the struct must carry a
            // one-element array because the driver's answer is read back from element 0.
            if(SupportFreeTimeout==true)
            {
                WDT_EC_MAX = 0;
                WDT_EC_MIN = 0;
                FREETIMEOUT_CONFIG tempFree = new FREETIMEOUT_CONFIG();
                tempFree.Object = new uint[1];
                tempFree.ID = 0;
                // ID 0 returns the maximum and, reusing the same struct, ID 1 returns the minimum.
                ReturnCode = WDT1.GetWDTConfig(ref tempFree);
                WDT_EC_MAX = tempFree.Object[0];
                tempFree.ID = 1;
                ReturnCode = WDT1.GetWDTConfig(ref tempFree);
                WDT_EC_MIN = tempFree.Object[0];
            }
            
            // Records the mode chosen above in WDTMode; with RBtnSystem checked this sets it to
            // true.
            if (RBtnSystem.Checked == true)
            {
                WDTMode = true;
            }
            if (RBtnApplication.Checked == true)
            {
                WDTMode = false;
            }
        }

        private void BtnReboot_Click(object sender, System.EventArgs e)
        {
            // The first Strobe checks the watchdog responds; only then is a second strobe followed
            // by the Reboot request.
            int ReturnCode = WDT1.Strobe();
            if (ReturnCode != Success)
            {
                MessageBox.Show("Watchdog Strobe Error");
            }
            else
            {
                WDT1.Strobe();
                ReturnCode = WDT1.Reboot();
                if (ReturnCode != Success)
                {
                    MessageBox.Show("Watchdog Reboot Error");
                }
                else
                {
                    // After a successful Reboot every control is locked, so nothing else can be
                    // sent before the watchdog resets the machine.
                    BtnReboot.Enabled = false;
                    BtnStrobe.Enabled = false;
                    BtnEnable.Enabled = false;
                    RBtnSystem.Enabled = false;
                    RBtnApplication.Enabled = false;
                    WdtTimerSpan.Enabled = false;
                    CkbFreetimeoutEnable.Enabled = false;
                    TbxFreeTimeout.Enabled = false;
                }
            }	        
        }
  
        private void BtnStrobe_Click(object sender, System.EventArgs e)
        {
            // Enabled only in application mode while running; each click restarts the watchdog
            // countdown.
            int ReturnCode = WDT1.Strobe();
            if (ReturnCode != Success)
                MessageBox.Show("Watchdog Strobe Error");
        }
     
        /// <summary>
        /// The chosen index is read only when Enable is clicked, so changing the selection does
        /// nothing here.
        /// </summary>
        private void WdtTimerSpan_SelectedIndexChanged(object sender, System.EventArgs e)
        {

        }

        private void BtnEnable_Click(object sender, System.EventArgs e)
        {
            int ReturnCode = 0;
            String tempString;
            // The caption doubles as the on/off state: "&Enable" means the watchdog is off and
            // this click turns it on, otherwise this click turns it off.
            if (BtnEnable.Text == "&Enable")
            {              
               // The typed timeout is used only when the hardware supports it and the checkbox is
               // ticked; in every other case the listed span is programmed.
               if((SupportFreeTimeout==true) && (CheckSupportFreeTimeout ==true))
               {
                  // An empty box gets the range prompt; nothing is sent to the driver.
                  if((TbxFreeTimeout.Text)=="")
                  {
                     tempString = String.Format("Please enter integer between {0} and {1}",WDT_EC_MIN,WDT_EC_MAX);
                     MessageBox.Show(tempString);
                  }
                  else
                  {
                     // Accepts digits only, so "-5" or "1.5" are rejected here before parsing is
                     // tried.
                     String Pattern = "^[0-9]*$";
                     Match tempMatch = Regex.Match(TbxFreeTimeout.Text,Pattern);

                     if(tempMatch.Success==false)
                     {
                       tempString = String.Format("Please enter integer between {0} and {1}",WDT_EC_MIN,WDT_EC_MAX);
                       MessageBox.Show(tempString);
                     }
                     else
                     {
                        FREETIMEOUT_CONFIG tempFreetimeoutConfig = new FREETIMEOUT_CONFIG();
                        tempFreetimeoutConfig.Object = new uint[1];
                        tempFreetimeoutConfig.ID = 2;
                        uint tempValue;
                        // TryParse still matters after the regex: eleven digits such as
                        // "99999999999" pass the pattern but overflow uint. The range is
                        // inclusive, so with limits 1 and 100, "100" is accepted and "101"
                        // rejected.
                        if (!UInt32.TryParse(TbxFreeTimeout.Text, out tempValue) || (tempValue < WDT_EC_MIN) || (tempValue > WDT_EC_MAX))
                        {
                           tempString = String.Format("Please enter integer between {0} and {1}",WDT_EC_MIN,WDT_EC_MAX);
                           MessageBox.Show(tempString);
                        }
                        else
                        {
                           tempFreetimeoutConfig.Object[0] = tempValue;
                           // Config ID 2 carries the value to set. The timer span is not
                           // programmed on this path, and Enable runs only if setting the value
                           // succeeded.
                           ReturnCode = WDT1.Set_FreetimeoutValue(ref tempFreetimeoutConfig);
                           if (ReturnCode != Success)
                           {
                            MessageBox.Show("Watchdog Set Free Timeout Value Error");
                           }
                           else
                           {
                            ReturnCode = WDT1.Enable();
                            if (ReturnCode != Success)
                            {
                                MessageBox.Show("Watchdog Enable Error");
                            }
                            else
                            {
                                // On success Reboot opens, the span and free-timeout inputs lock
                                // so they cannot change while running, and Strobe opens only in
                                // application mode.
                                BtnReboot.Enabled = true;
                                WdtTimerSpan.Enabled = false;
                                BtnEnable.Text = "&Disable";
                                CkbFreetimeoutEnable.Enabled = false;
                                TbxFreeTimeout.Enabled = false;
                                if (RBtnApplication.Checked == true)
                                    BtnStrobe.Enabled = true;
                            }
                           }
                        }
                    }                    
                  }
               }
               else
               {
                 // The list is zero-based but spans start at 1: selecting "45 seconds" at index 1
                 // sends SetTimerSpan(2).
                 ReturnCode = WDT1.SetTimerSpan((uint)(WdtTimerSpan.SelectedIndex + 1));
                 if (ReturnCode != Success)
                 {
                     MessageBox.Show("Watchdog Set Timer Span Error");
                 }
                 else
                 {
                    ReturnCode = WDT1.Enable();
                    if (ReturnCode != Success)
                    {
                        MessageBox.Show("Watchdog Enable Error");
                    }
                    else
                    {
                        BtnReboot.Enabled = true;
                        WdtTimerSpan.Enabled = false;
                        CkbFreetimeoutEnable.Enabled = false;
                        TbxFreeTimeout.Enabled = false;
                        BtnEnable.Text = "&Disable";
                        if (RBtnApplication.Checked == true)
                           BtnStrobe.Enabled = true;
                    }
                 }
              }                
            }
            else
            {
                // The disable branch runs only when the caption reads "&Disable", so it also
                // returns the button to the Enable state on success.
                ReturnCode = WDT1.Disable();
                if (ReturnCode != Success)
                {
                    MessageBox.Show("Watchdog Disable Error");
                }
                else
                {
                    BtnReboot.Enabled = false;
                    BtnStrobe.Enabled = false;
                    BtnEnable.Text = "&Enable";
                    CkbFreetimeoutEnable.Enabled = true;
                    TbxFreeTimeout.Enabled = true;
                    // While the checkbox is ticked the span list stays locked, matching what
                    // CkbFreetimeoutEnable_CheckedChanged does.
                    if (CheckSupportFreeTimeout == true)
                    {
                        WdtTimerSpan.Enabled = false;
                    }
                    else
                    {
                        WdtTimerSpan.Enabled = true;
                    }
                }
             }
            
        }

        /// <summary>
        /// Only RBtnApplication raises this handler, but it fires both when it becomes checked and
        /// when System takes over, so both radios are tested.
        /// </summary>
        private void RBtnApplication_CheckedChanged(object sender, System.EventArgs e)
        {
            if (RBtnSystem.Checked == true)
            {
                // Switching back to System leaves BtnStrobe's state as it was.
                WDT1.Mode = WatchdogMode.System;
                WDTMode = true;
            }
            if (RBtnApplication.Checked == true)
            {
                // The warning appears every time application mode is chosen, before the mode is
                // set on the driver.
                MessageBox.Show("Watchdog running in application-watch mode now, please strobe it after enable watchdog, otherwise the computer will reboot!", "Warning");
                WDT1.Mode = WatchdogMode.Application;
                WDTMode = false;
                // A watchdog already running must now be strobed, so the Strobe button opens.
                if (WDT1.IsEnabled == true)
                    BtnStrobe.Enabled = true;
            }
        }

        private void CkbFreetimeoutEnable_CheckedChanged(object sender, EventArgs e)
        {
            // Only Checked and Unchecked change state; any other CheckState leaves the flag and
            // the span list as they are.
            switch (CkbFreetimeoutEnable.CheckState)
            {
                case CheckState.Checked:
                    {
                        CheckSupportFreeTimeout = true;
                        // The typed value replaces the listed span, so the list is locked while
                        // the box is ticked.
                        WdtTimerSpan.Enabled = false;
                    } break;
                case CheckState.Unchecked:
                    {
                        CheckSupportFreeTimeout = false;
                        WdtTimerSpan.Enabled = true;
                    } break;
                default: break;
            }            
        }

        private void Form1_Closed(object sender, EventArgs e)
        {
            int ReturnCode = 0;
            // Disable comes first, and DeInit runs only when it succeeds, so a failed disable
            // leaves the driver initialised.
            ReturnCode = WDT1.Disable();
            if (ReturnCode != Success)
            {
                MessageBox.Show("Watchdog Disable Error");
            }
            else
            {
                ReturnCode = WDT1.DeInit();
                if (ReturnCode != Success)
                {
                    MessageBox.Show("Watchdog DeInit Error");
                }
            }
        }
    }    
}
