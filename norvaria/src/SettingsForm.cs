/*
 * A modal settings dialog for choosing the recording device and input line, whether spots play
 * through iTunes, and how the program starts. Both lists come from the main form's recorder, and
 * the other two settings are read back from Configuration and the registry. Choosing a device only
 * lists that device's lines; the recorder itself changes only in commit. go shows the dialog, and
 * commit then writes the choices to the recorder, to Configuration and to the registry, but only
 * when OK is pressed.
 */
namespace norvaria
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing;
	using Microsoft.Win32;

	public class SettingsForm : BaseForm
	{
		public SettingsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			try
			{
				
				// The device list is filled first. Selecting a device fires
				// mDevicePopup_SelectedIndexChanged, which fills the input list itself; only
				// without a selected device is it filled here.
				initDevicePopup();
				
				if(mDevicePopup.SelectedIndex < 0)
					initInputPopup();
				
				mPlaySpotsInITunesCheckbox.Checked = Configuration.getBool("playSpotsInITunes", false);
				
				// Manually (2) is the default. A missing or "true" flag switches it to 0, and a
				// Run value found afterwards overrides that with 1. For example, a flag of "false"
				// and no Run value leave it at 2.
				mStartupModePopup.SelectedIndex = 2;
				RegistryKey pK = Registry.CurrentUser.OpenSubKey(kNorvaRiaRegistryPath, true);
				if(pK == null || pK.GetValue("startWithITunes") == null || pK.GetValue("startWithITunes").ToString().Equals("true"))
					mStartupModePopup.SelectedIndex = 0;
				if(pK != null)
					pK.Close();
					
				// The per-user Run key is opened for writing and created if it is absent, so the
				// check below has a key to read.
				pK = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
				if(pK == null)
					pK = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
				if(pK.GetValue("NorvaRia") != null)
					mStartupModePopup.SelectedIndex = 1;

				if(pK != null)
					pK.Close();
			}
			catch (Exception e)
			{
				// On any failure the dialog still opens, with whatever lists and defaults were set
				// before the exception.
				Logger.log("ERROR while building settings form: " + e.ToString());
			}
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SettingsForm));
			this.mInputPopup = new System.Windows.Forms.ComboBox();
			this.mDevicePopup = new System.Windows.Forms.ComboBox();
			this.mDeviceLabel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.mPlaySpotsInITunesCheckbox = new System.Windows.Forms.CheckBox();
			this.mOKButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.Microphone = new System.Windows.Forms.GroupBox();
			this.mStartupModePopup = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.mPreferencesLink = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// mInputPopup
			// 
			this.mInputPopup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mInputPopup.Location = new System.Drawing.Point(112, 56);
			this.mInputPopup.Name = "mInputPopup";
			this.mInputPopup.Size = new System.Drawing.Size(232, 21);
			this.mInputPopup.TabIndex = 19;
			// 
			// mDevicePopup
			// 
			this.mDevicePopup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mDevicePopup.Location = new System.Drawing.Point(112, 24);
			this.mDevicePopup.Name = "mDevicePopup";
			this.mDevicePopup.Size = new System.Drawing.Size(232, 21);
			this.mDevicePopup.TabIndex = 18;
			this.mDevicePopup.SelectedIndexChanged += new System.EventHandler(this.mDevicePopup_SelectedIndexChanged);
			// 
			// mDeviceLabel
			// 
			this.mDeviceLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.mDeviceLabel.Location = new System.Drawing.Point(24, 24);
			this.mDeviceLabel.Name = "mDeviceLabel";
			this.mDeviceLabel.Size = new System.Drawing.Size(80, 24);
			this.mDeviceLabel.TabIndex = 25;
			this.mDeviceLabel.Text = "Audio Device:";
			this.mDeviceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(24, 56);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 24);
			this.label1.TabIndex = 26;
			this.label1.Text = "Input Source:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// mPlaySpotsInITunesCheckbox
			// 
			this.mPlaySpotsInITunesCheckbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.mPlaySpotsInITunesCheckbox.Location = new System.Drawing.Point(16, 128);
			this.mPlaySpotsInITunesCheckbox.Name = "mPlaySpotsInITunesCheckbox";
			this.mPlaySpotsInITunesCheckbox.Size = new System.Drawing.Size(336, 24);
			this.mPlaySpotsInITunesCheckbox.TabIndex = 21;
			this.mPlaySpotsInITunesCheckbox.Text = "Play spots through iTunes/AirTunes (experimental)";
			// 
			// mOKButton
			// 
			this.mOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mOKButton.Image = ((System.Drawing.Image)(resources.GetObject("mOKButton.Image")));
			this.mOKButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.mOKButton.Location = new System.Drawing.Point(264, 184);
			this.mOKButton.Name = "mOKButton";
			this.mOKButton.Size = new System.Drawing.Size(88, 23);
			this.mOKButton.TabIndex = 24;
			this.mOKButton.Text = "OK";
			// 
			// mCancelButton
			// 
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.Image = ((System.Drawing.Image)(resources.GetObject("mCancelButton.Image")));
			this.mCancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.mCancelButton.Location = new System.Drawing.Point(152, 184);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(96, 23);
			this.mCancelButton.TabIndex = 21;
			this.mCancelButton.Text = "Cancel";
			// 
			// Microphone
			// 
			this.Microphone.Location = new System.Drawing.Point(16, 8);
			this.Microphone.Name = "Microphone";
			this.Microphone.Size = new System.Drawing.Size(336, 80);
			this.Microphone.TabIndex = 27;
			this.Microphone.TabStop = false;
			this.Microphone.Text = "Microphone";
			// 
			// mStartupModePopup
			// 
			this.mStartupModePopup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mStartupModePopup.Items.AddRange(new object[] {
																   "when iTunes starts",
																   "at Startup",
																   "Manually"});
			this.mStartupModePopup.Location = new System.Drawing.Point(112, 96);
			this.mStartupModePopup.Name = "mStartupModePopup";
			this.mStartupModePopup.Size = new System.Drawing.Size(232, 21);
			this.mStartupModePopup.TabIndex = 20;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(4, 96);
			this.label2.Name = "label2";
			this.label2.TabIndex = 29;
			this.label2.Text = "Start NorvaRia:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// mPreferencesLink
			// 
			this.mPreferencesLink.Location = new System.Drawing.Point(16, 160);
			this.mPreferencesLink.Name = "mPreferencesLink";
			this.mPreferencesLink.Size = new System.Drawing.Size(152, 23);
			this.mPreferencesLink.TabIndex = 30;
			this.mPreferencesLink.TabStop = true;
			this.mPreferencesLink.Text = "Edit listening preferences...";
			this.mPreferencesLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.mPreferencesLink_LinkClicked);
			// 
			// SettingsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(368, 216);
			this.Controls.Add(this.mPreferencesLink);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.mStartupModePopup);
			this.Controls.Add(this.mCancelButton);
			this.Controls.Add(this.mOKButton);
			this.Controls.Add(this.mPlaySpotsInITunesCheckbox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.mDeviceLabel);
			this.Controls.Add(this.mInputPopup);
			this.Controls.Add(this.mDevicePopup);
			this.Controls.Add(this.Microphone);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SettingsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Settings";
			this.ResumeLayout(false);

		}
		#endregion
		
		public void go()
		{
			// Cancel or closing the window returns without a commit, so nothing changes.
			if(ShowDialog() == DialogResult.OK)
			{
				commit();
			}
		}
		
		/// <summary>
		/// Applies the dialog to the recorder by index and to Configuration by display name. A
		/// selection of -1 or a null item leaves that setting untouched.
		/// </summary>
		public void commit()
		{
			AudioCtl.CAudioRecord pRecorder = MainForm.instance().getRecordControl().getRecorder();
			
			if(mDevicePopup.SelectedIndex >= 0 && mDevicePopup.SelectedItem != null)
			{
				pRecorder.DeviceIndex = mDevicePopup.SelectedIndex;
				// The name is stored rather than the index because initDevicePopup and
				// initInputPopup reselect by matching names.
				Configuration.setConfig("device", mDevicePopup.SelectedItem.ToString());
			}
			
			if(mInputPopup.SelectedIndex >= 0 && mInputPopup.SelectedItem != null)
			{
				pRecorder.DeviceLineIndex = mInputPopup.SelectedIndex;
				Configuration.setConfig("input", mInputPopup.SelectedItem.ToString() );
			}
			
			Configuration.setConfig("playSpotsInITunes", mPlaySpotsInITunesCheckbox.Checked);
			
			// Configuration is saved before any registry write, so an exception from the registry
			// below does not lose these settings.
			Configuration.save();
			
			// Each mode writes two places: the startWithITunes flag under kNorvaRiaRegistryPath and
			// the NorvaRia value in the per-user Run key. Any other index, including -1, changes
			// neither.
			RegistryKey pK = null;
			// Case numbers follow the item order in mStartupModePopup: 0 means when iTunes starts,
			// 1 means at startup and 2 means manually.
			switch(mStartupModePopup.SelectedIndex)
			{
				case 0:
					pK = Registry.CurrentUser.OpenSubKey(kNorvaRiaRegistryPath, true);
					if(pK == null)
					{
						// The key is created when absent, then opened again for writing, because
						// the result of CreateSubKey is not kept.
						Registry.CurrentUser.CreateSubKey(kNorvaRiaRegistryPath);
						pK = Registry.CurrentUser.OpenSubKey(kNorvaRiaRegistryPath, true);
					}
					if(pK != null)
					{
						pK.SetValue("startWithITunes", "true");
						pK.Close();
					}
					pK = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
					if(pK != null)
					{
						// Passing false makes DeleteValue do nothing, rather than throw, when the
						// value does not exist.
						pK.DeleteValue("NorvaRia", false);
						pK.Close();
					}
				break;
				case 1:
					pK = Registry.CurrentUser.OpenSubKey(kNorvaRiaRegistryPath, true);
					if(pK == null)
					{
						Registry.CurrentUser.CreateSubKey(kNorvaRiaRegistryPath);
						pK = Registry.CurrentUser.OpenSubKey(kNorvaRiaRegistryPath, true);
					}
					if(pK != null)
					{
						pK.SetValue("startWithITunes", "false");
						pK.Close();
					}
					pK = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
					if(pK != null)
					{
						// The running executable's path goes into the Run key, which starts it at
						// the user's logon.
						pK.SetValue("NorvaRia", System.Windows.Forms.Application.ExecutablePath);
						pK.Close();
					}
				break;
				case 2:
					pK = Registry.CurrentUser.OpenSubKey(kNorvaRiaRegistryPath, true);
					if(pK == null)
					{
						Registry.CurrentUser.CreateSubKey(kNorvaRiaRegistryPath);
						pK = Registry.CurrentUser.OpenSubKey(kNorvaRiaRegistryPath, true);
					}
					if(pK != null)
					{
						pK.SetValue("startWithITunes", "false");
						pK.Close();
					}
					pK = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
					if(pK != null)
					{
						pK.DeleteValue("NorvaRia", false);
						pK.Close();
					}
				break;	
			}
		}
		
		/// <summary>
		/// Returns with an empty list if the recorder chain is incomplete. Otherwise the last
		/// device whose name matches the saved "device" wins, and no match selects 0. For example,
		/// saved "USB" with devices [A, USB] selects 1.
		/// </summary>
		private void initDevicePopup()
		{
			if(MainForm.instance() == null || MainForm.instance().getRecordControl() == null || MainForm.instance().getRecordControl().getRecorder() == null)
			{
				return;
			}
			AudioCtl.CAudioRecord pRecorder = MainForm.instance().getRecordControl().getRecorder();
			
			int curDevice = 0;
			string dev = Configuration.getString("device", "");
			for(int i = 0; i < pRecorder.GetDeviceCount() ; i++)
			{
				mDevicePopup.Items.Add(pRecorder.GetDeviceName(i));
				if(pRecorder.GetDeviceName(i).Equals(dev))
					curDevice = i;
			}
			if(mDevicePopup.Items.Count > 0)
				mDevicePopup.SelectedIndex = curDevice;
		}
		
		private void initInputPopup()
		{
			if(MainForm.instance() == null || MainForm.instance().getRecordControl() == null || MainForm.instance().getRecordControl().getRecorder() == null)
			{
				return;
			}
			AudioCtl.CAudioRecord pRecorder = MainForm.instance().getRecordControl().getRecorder();
			
			if(mInputPopup.Items == null)
				return;
			// The list is cleared first because this runs again on every device change.
			mInputPopup.Items.Clear();
			int curInput = -1;
			string dev = Configuration.getString("input", "");
			// An empty saved input falls back to a line named "Microphone".
			if(dev.Equals(""))
			{
				dev = "Microphone";
			}
			for(int i = 0; i < pRecorder.GetDeviceLineCount(); i++)
			{
				mInputPopup.Items.Add(pRecorder.GetDeviceLineName(i));
				if(pRecorder.GetDeviceLineName(i).Equals(dev))
				{
					curInput = i;
				}
			}
			// With no name match, the first line is selected, and an empty list leaves nothing
			// selected.
			if(curInput != -1)
			{
				
				mInputPopup.SelectedIndex = curInput;
				
			}
			else if(mInputPopup.Items.Count > 0)
			{
				mInputPopup.SelectedIndex = 0;
			}
		}
		
		/// <summary>
		/// Registry path under HKEY_CURRENT_USER that holds the startWithITunes flag read in the
		/// constructor and written in commit.
		/// </summary>
		public static string kNorvaRiaRegistryPath = @"SOFTWARE\DralaVio\NorvaRia";

		private void mDevicePopup_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			AudioCtl.CAudioRecord pRecorder = MainForm.instance().getRecordControl().getRecorder();
			int curSelect = pRecorder.DeviceIndex;
			
			// The recorder is pointed at the chosen device only long enough for initInputPopup to
			// read that device's lines.
			pRecorder.DeviceIndex = mDevicePopup.SelectedIndex;
			
			initInputPopup();
			
			// Restores the previous device, so the real switch happens only in commit.
			pRecorder.DeviceIndex = curSelect;
		}

		/// <summary>
		/// Process.Start hands the address to the system's default handler.
		/// </summary>
		private void mPreferencesLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start("http://service.example/preferences");
		}
		
		private System.Windows.Forms.ComboBox mInputPopup;
		
		private System.Windows.Forms.ComboBox mDevicePopup;
		private System.Windows.Forms.Label mDeviceLabel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button mOKButton;
		private System.Windows.Forms.CheckBox mPlaySpotsInITunesCheckbox;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.GroupBox Microphone;

		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Its item order must match the case numbers in commit and the indexes set in the
		/// constructor.
		/// </summary>
		private System.Windows.Forms.ComboBox mStartupModePopup;
		private System.Windows.Forms.LinkLabel mPreferencesLink;
	}
}
