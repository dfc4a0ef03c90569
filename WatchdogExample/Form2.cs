/*
 * Shows a three-button window over one MultiLevelWatchdog. Load opens the device and stops a
 * watchdog still running. Enable toggles between enabling and disabling, and Strobe and Reboot are
 * usable only while the watchdog runs. Reboot strobes, then arms the reboot and locks every
 * button. Closing the form disables and releases the device. The Enable button's caption is the
 * only record of whether the watchdog is on.
 */
#region Using directives

using System;
using System.Windows.Forms;
using Advantech.Win32.Driver;

#endregion

namespace MLWDT_TEST
{
    /// <summary>
    /// The multi-level watchdog screen: enables, strobes and reboots through MultiLevelWatchdog.
    /// </summary>
    public class Form2 : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button BtnEnable;
        private System.Windows.Forms.Button BtnStrobe;
        private System.Windows.Forms.Button BtnReboot;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Created with the form but not opened until Form2_Load; if Init fails there, later calls
        /// get the invalid-handle code and each button shows its error box.
        /// </summary>
        MultiLevelWatchdog MLWDT = new MultiLevelWatchdog();
        /// <summary>
        /// Each driver call's result is compared against this copy of the success code 500.
        /// </summary>
        int Success = MultiLevelWatchdog.ADS_WATCHDOG_ERROR_SUCCESS;

        public Form2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.BtnEnable = new System.Windows.Forms.Button();
            this.BtnStrobe = new System.Windows.Forms.Button();
            this.BtnReboot = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // BtnEnable
            // 
            this.BtnEnable.Location = new System.Drawing.Point(16, 16);
            this.BtnEnable.Name = "BtnEnable";
            this.BtnEnable.Size = new System.Drawing.Size(75, 23);
            this.BtnEnable.TabIndex = 0;
            this.BtnEnable.Text = "&Enable";
            this.BtnEnable.Click += new System.EventHandler(this.BtnEnable_Click);
            // 
            // BtnStrobe
            // 
            this.BtnStrobe.Enabled = false;
            this.BtnStrobe.Location = new System.Drawing.Point(112, 16);
            this.BtnStrobe.Name = "BtnStrobe";
            this.BtnStrobe.Size = new System.Drawing.Size(75, 23);
            this.BtnStrobe.TabIndex = 1;
            this.BtnStrobe.Text = "&Strobe";
            this.BtnStrobe.Click += new System.EventHandler(this.BtnStrobe_Click);
            // 
            // BtnReboot
            // 
            this.BtnReboot.Enabled = false;
            this.BtnReboot.Location = new System.Drawing.Point(208, 16);
            this.BtnReboot.Name = "BtnReboot";
            this.BtnReboot.Size = new System.Drawing.Size(75, 23);
            this.BtnReboot.TabIndex = 2;
            this.BtnReboot.Text = "&Reboot";
            this.BtnReboot.Click += new System.EventHandler(this.BtnReboot_Click);
            // 
            // Form2
            // 
            this.ClientSize = new System.Drawing.Size(304, 56);
            this.Controls.Add(this.BtnEnable);
            this.Controls.Add(this.BtnStrobe);
            this.Controls.Add(this.BtnReboot);
            this.Name = "Form2";
            this.Text = "Multi-Level Watchdog Example";
            this.Closed += new System.EventHandler(this.Form2_Closed);
            this.Load += new System.EventHandler(this.Form2_Load);
            this.ResumeLayout(false);
        }
        #endregion

        private void Form2_Load(object sender, System.EventArgs e)
        {
            if (MLWDT.Init() != Success)
            {
                MessageBox.Show("Watchdog Init Error");
                return;
            }
            // A watchdog left running from an earlier session is stopped first.
            if (MLWDT.IsEnabled == true && MLWDT.Disable() != Success)
            {
                MessageBox.Show("Watchdog Disable Error");
            }
        }

        /// <summary>
        /// The caption chooses the call, and it changes only after that call succeeds, so a refused
        /// call leaves the caption matching the device.
        /// </summary>
        private void BtnEnable_Click(object sender, System.EventArgs e)
        {
            if (BtnEnable.Text == "&Enable")
            {
                if (MLWDT.Enable() != Success)
                {
                    MessageBox.Show("Watchdog Enable Error");
                    return;
                }
                BtnEnable.Text = "&Disable";
            }
            else
            {
                if (MLWDT.Disable() != Success)
                {
                    MessageBox.Show("Watchdog Disable Error");
                    return;
                }
                BtnEnable.Text = "&Enable";
            }
            // Strobe and Reboot follow the caption; the early returns above skip this, so a failed
            // call leaves both buttons as they were.
            BtnStrobe.Enabled = (BtnEnable.Text == "&Disable");
            BtnReboot.Enabled = BtnStrobe.Enabled;
        }

        private void BtnStrobe_Click(object sender, System.EventArgs e)
        {
            if (MLWDT.Strobe() != Success)
                MessageBox.Show("Watchdog Strobe Error");
        }

        private void BtnReboot_Click(object sender, System.EventArgs e)
        {
            // Because of the short-circuit, Reboot is sent only if the Strobe succeeded, and
            // either failure shows the same box.
            if (MLWDT.Strobe() != Success || MLWDT.Reboot() != Success)
            {
                MessageBox.Show("Watchdog Reboot Error");
                return;
            }
            // Once the reboot is armed, every control is locked so nothing can hold it off.
            BtnEnable.Enabled = false;
            BtnStrobe.Enabled = false;
            BtnReboot.Enabled = false;
        }

        /// <summary>
        /// Disable runs before DeInit. After an armed reboot, the tests expect the Disable to be
        /// refused, which shows its error box and leaves the watchdog running; DeInit still runs.
        /// </summary>
        private void Form2_Closed(object sender, EventArgs e)
        {
            if (MLWDT.Disable() != Success)
                MessageBox.Show("Watchdog Disable Error");
            if (MLWDT.DeInit() != Success)
                MessageBox.Show("Watchdog DeInit Error");
        }
    }
}
