/*
 * Gives the user buttons and lists for the single-level watchdog through WDT1, which Form1_Load
 * creates and opens. The handlers here turn control changes into driver calls for span, mode,
 * strobe and reboot, and closing the form disables the device and releases it. The fields read by
 * both halves of Form1 carry state from Form1_Load to BtnEnable_Click: the free timeout limits,
 * whether free timeout is offered, whether its checkbox is ticked, and the watch mode.
 */
using System;
using System.Drawing;
using Advantech.Win32.Driver;
using System.ComponentModel;
using System.Windows.Forms;

namespace Watchdog
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RadioButton RBtnApplication;
		private System.Windows.Forms.Button BtnReboot;
		private System.Windows.Forms.Button BtnStrobe;
		private System.Windows.Forms.Button BtnEnable;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox WdtTimerSpan;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton RBtnSystem;
		private System.Windows.Forms.GroupBox GBWatchMode;
		private Advantech.Win32.Driver.Watchdog WDT1;
		/// <summary>
		/// Filled at load from config IDs 0 and 1, and only for boards that offer a free timeout;
		/// BtnEnable_Click refuses values outside them.
		/// </summary>
		private uint   WDT_EC_MAX;
		private uint   WDT_EC_MIN;
        private System.Windows.Forms.CheckBox CkbFreetimeoutEnable;
        private System.Windows.Forms.TextBox TbxFreeTimeout;

        /// <summary>
        /// Both flags must be true for BtnEnable_Click to send a free timeout instead of the
        /// selected span.
        /// </summary>
        private bool SupportFreeTimeout;
		private bool CheckSupportFreeTimeout;

        /// <summary>
        /// BtnEnable_Click reads this to open Strobe only in application mode.
        /// </summary>
        bool WDTMode;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
    	/// <summary>
    	/// If Init failed at load, the handle is still zero and both calls return the
    	/// invalid-handle code without reaching the driver.
    	/// </summary>
    	private void Form1_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Disable runs before DeInit, while the driver is still initialized, so the timer does
            // not keep counting after the window closes.
            WDT1.Disable();
            WDT1.DeInit();
        }

		/// <summary>
		/// Also raised when Form1_Load selects index 0, so span 1 is sent then.
		/// </summary>
		private void WdtTimerSpan_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			
			// Items map one-based: index 0 sets span 1, index 2 sets span 3. With no selection,
			// index -1 gives 0.
			WDT1.SetTimerSpan((uint)(WdtTimerSpan.SelectedIndex + 1));
		}

		/// <summary>
		/// Only this radio button's event is wired, but checking System unchecks Application and
		/// raises it too, so this one handler covers both buttons. WDTMode is true for system mode
		/// (0) and false for application mode (1).
		/// </summary>
		private void RBtnApplication_CheckedChanged(object sender, System.EventArgs e)
		{
            if (RBtnSystem.Checked)
            {
                WDT1.Mode = WatchdogMode.System;
                WDTMode = true;
            }
            if (RBtnApplication.Checked)
			{
				System.Windows.Forms.MessageBox.Show("Watchdog running in application-watch mode now, please strobe it after enable watchdog, otherwise the computer will reboot!", "Warning");
				WDT1.Mode = WatchdogMode.Application; 
                WDTMode = false;
                // IsEnabled asks the driver each time; if the watchdog is not running yet,
                // BtnEnable_Click opens Strobe later.
                if (WDT1.IsEnabled)
                    BtnStrobe.Enabled = true;
			}
		}
		#region
		private void BtnReboot_Click(object sender, System.EventArgs e)
		{
			// Return codes are ignored here; a driver failure still shows its message box from
			// Watchdog.Control.
			WDT1.Strobe();
			// Reboot watchdog.
			WDT1.Reboot();

			// These stay locked after a reboot test so nothing can strobe or reconfigure the
			// watchdog and hold off the expiry.
			BtnReboot.Enabled = false;
			BtnStrobe.Enabled = false;
			BtnEnable.Enabled = false;
			RBtnSystem.Enabled = false;
			RBtnApplication.Enabled = false;
			WdtTimerSpan.Enabled = false;
		}
		#endregion

		private void BtnStrobe_Click(object sender, System.EventArgs e)
		{
		    WDT1.Strobe();
		}

       	private void CkbFreetimeoutEnable_CheckedChanged(object sender, System.EventArgs e)
		{
			switch (CkbFreetimeoutEnable.CheckState)
			{
				// Checked hands timing to the free timeout and locks the span list. Indeterminate
				// changes nothing.
				case CheckState.Unchecked:
					CheckSupportFreeTimeout = false;
					WdtTimerSpan.Enabled = true;
					break;
				// Users can only reach this when Form1_Load made the checkbox visible for an Intel
				// ICH board.
				case CheckState.Checked:
					CheckSupportFreeTimeout = true;
					WdtTimerSpan.Enabled = false;
					break;
				default:
					break;                   
			}
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only designer components are released here; the driver handle is closed by DeInit in
			// Form1_FormClosed.
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}



		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.RBtnApplication = new System.Windows.Forms.RadioButton();
            this.BtnReboot = new System.Windows.Forms.Button();
            this.BtnStrobe = new System.Windows.Forms.Button();
            this.BtnEnable = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.WdtTimerSpan = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.RBtnSystem = new System.Windows.Forms.RadioButton();
            this.GBWatchMode = new System.Windows.Forms.GroupBox();
            this.CkbFreetimeoutEnable = new System.Windows.Forms.CheckBox();
            this.TbxFreeTimeout = new System.Windows.Forms.TextBox();
            this.GBWatchMode.SuspendLayout();
            this.SuspendLayout();
            // 
            // RBtnApplication
            // 
            this.RBtnApplication.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RBtnApplication.Location = new System.Drawing.Point(152, 26);
            this.RBtnApplication.Name = "RBtnApplication";
            this.RBtnApplication.Size = new System.Drawing.Size(80, 17);
            this.RBtnApplication.TabIndex = 4;
            this.RBtnApplication.Text = "Application";
            this.RBtnApplication.CheckedChanged += new System.EventHandler(this.RBtnApplication_CheckedChanged);
            // 
            // BtnReboot
            // 
            this.BtnReboot.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BtnReboot.Location = new System.Drawing.Point(216, 197);
            this.BtnReboot.Name = "BtnReboot";
            this.BtnReboot.Size = new System.Drawing.Size(75, 25);
            this.BtnReboot.TabIndex = 7;
            this.BtnReboot.Text = "&Reboot";
            this.BtnReboot.Click += new System.EventHandler(this.BtnReboot_Click);
            // 
            // BtnStrobe
            // 
            this.BtnStrobe.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BtnStrobe.Location = new System.Drawing.Point(112, 197);
            this.BtnStrobe.Name = "BtnStrobe";
            this.BtnStrobe.Size = new System.Drawing.Size(75, 25);
            this.BtnStrobe.TabIndex = 6;
            this.BtnStrobe.Text = "&Strobe";
            this.BtnStrobe.Click += new System.EventHandler(this.BtnStrobe_Click);
            // 
            // BtnEnable
            // 
            this.BtnEnable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BtnEnable.Location = new System.Drawing.Point(16, 197);
            this.BtnEnable.Name = "BtnEnable";
            this.BtnEnable.Size = new System.Drawing.Size(75, 25);
            this.BtnEnable.TabIndex = 5;
            this.BtnEnable.Text = "&Enable";
            this.BtnEnable.Click += new System.EventHandler(this.BtnEnable_Click);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(8, 137);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(288, 52);
            this.label2.TabIndex = 8;
            this.label2.Text = "NOTES: When watchdog is enabled, clicking the Reboot button watchdog will reset C" +
                "PU when timeout.          Strobe button can only be used in application mode.";
            // 
            // WdtTimerSpan
            // 
            this.WdtTimerSpan.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.WdtTimerSpan.Location = new System.Drawing.Point(160, 9);
            this.WdtTimerSpan.Name = "WdtTimerSpan";
            this.WdtTimerSpan.Size = new System.Drawing.Size(136, 21);
            this.WdtTimerSpan.TabIndex = 1;
            this.WdtTimerSpan.SelectedIndexChanged += new System.EventHandler(this.WdtTimerSpan_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(8, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(136, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "Watchdog Timer Span:";
            // 
            // RBtnSystem
            // 
            this.RBtnSystem.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RBtnSystem.Location = new System.Drawing.Point(16, 26);
            this.RBtnSystem.Name = "RBtnSystem";
            this.RBtnSystem.Size = new System.Drawing.Size(80, 17);
            this.RBtnSystem.TabIndex = 3;
            this.RBtnSystem.TabStop = true;
            this.RBtnSystem.Text = "System";
            // 
            // GBWatchMode
            // 
            this.GBWatchMode.Controls.Add(this.RBtnApplication);
            this.GBWatchMode.Controls.Add(this.RBtnSystem);
            this.GBWatchMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.GBWatchMode.Location = new System.Drawing.Point(8, 59);
            this.GBWatchMode.Name = "GBWatchMode";
            this.GBWatchMode.Size = new System.Drawing.Size(288, 61);
            this.GBWatchMode.TabIndex = 2;
            this.GBWatchMode.TabStop = false;
            this.GBWatchMode.Text = "Watch Mode";
            // 
            // CkbFreetimeoutEnable
            // 
            this.CkbFreetimeoutEnable.AutoSize = true;
            this.CkbFreetimeoutEnable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.CkbFreetimeoutEnable.Location = new System.Drawing.Point(16, 34);
            this.CkbFreetimeoutEnable.Name = "CkbFreetimeoutEnable";
            this.CkbFreetimeoutEnable.Size = new System.Drawing.Size(118, 17);
            this.CkbFreetimeoutEnable.TabIndex = 9;
            this.CkbFreetimeoutEnable.Text = "Free Timeout Value";
            this.CkbFreetimeoutEnable.UseVisualStyleBackColor = true;
            this.CkbFreetimeoutEnable.CheckedChanged += new System.EventHandler(this.CkbFreetimeoutEnable_CheckedChanged);
            this.CkbFreetimeoutEnable.Visible = false;
            // 
            // TbxFreeTimeout
            // 
            this.TbxFreeTimeout.Location = new System.Drawing.Point(160, 36);
            this.TbxFreeTimeout.Name = "TbxFreeTimeout";
            this.TbxFreeTimeout.Size = new System.Drawing.Size(100, 20);
            this.TbxFreeTimeout.TabIndex = 10;
            this.TbxFreeTimeout.Visible = false;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(304, 231);
            this.Controls.Add(this.TbxFreeTimeout);
            this.Controls.Add(this.CkbFreetimeoutEnable);
            this.Controls.Add(this.BtnReboot);
            this.Controls.Add(this.BtnStrobe);
            this.Controls.Add(this.BtnEnable);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.WdtTimerSpan);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.GBWatchMode);
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "Watchdog Example";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.GBWatchMode.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
