/*
 * A user control that records a short spot to a temp file, plays it back and uploads it.
 * prepareToShow sets up the recorder once and records into "nul" so the level meters show live
 * input. Record switches the output to the spot file, and mTimer updates the length label,
 * enforces the 90-second cap and makes the on-air label shimmer. Stop returns to "nul" monitoring
 * and animates the cactus. Play polls on a worker thread that invokes Stop on the window thread
 * when playback ends, and isPlaying and isRecording are shared with that thread under lock(this).
 * Upload and Cancel both stop first, then MainForm closes the recorder.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Timers;

namespace norvaria
{
	public class RecordControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label mTimeElapsedLabel;
		private System.Windows.Forms.ProgressBar mRightLevel;
		private System.Windows.Forms.ProgressBar mLeftLevel;
		private System.Windows.Forms.RadioButton mSongRadio;
		private System.Windows.Forms.RadioButton mArtistRadio;
		private System.Windows.Forms.Button mRecordButton;
		private System.Windows.Forms.Button mPlayButton;
		private System.Windows.Forms.Button mStopButton;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Created by setupAudioTools; null until prepareToShow or getRecorder has run.
		/// </summary>
		private AudioCtl.CAudioRecord mRec = null;
		private System.Windows.Forms.Timer mTimer;
		private UploadInProgressControl mUploadInProgressControl;		
		private System.Windows.Forms.Button mUploadButton;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.PictureBox mCactus;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Timer mCactusTimer;
		private System.Timers.Timer mLevelTimer;
		private System.Windows.Forms.Label mOnAirLabel;

		protected AudioCtl.CAudioPlay mPlayer = new AudioCtl.CAudioPlayClass();

		private string mFilename = System.IO.Path.GetTempPath()+"newspot.mp3";
		/// <summary>
		/// Shared with the playback thread: play() sets isPlaying and polls it, and Stop clears it
		/// to end that polling loop.
		/// </summary>
		private bool isPlaying = false, isRecording = false;
		protected Thread mUploadThread = null;
		private bool fSetupComplete = false;
		private bool fRedRising = false;
		/// <summary>
		/// Pixels the cactus moves per cactus-timer tick; negative moves it up, and zero holds it
		/// still during its pause.
		/// </summary>
		protected int mCactusVelocity = -7;
		protected DateTime mCactusPauseStart = DateTime.Now;

		public RecordControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RecordControl));
			this.mTimeElapsedLabel = new System.Windows.Forms.Label();
			this.mRightLevel = new System.Windows.Forms.ProgressBar();
			this.mLeftLevel = new System.Windows.Forms.ProgressBar();
			this.mSongRadio = new System.Windows.Forms.RadioButton();
			this.mArtistRadio = new System.Windows.Forms.RadioButton();
			this.mRecordButton = new System.Windows.Forms.Button();
			this.mPlayButton = new System.Windows.Forms.Button();
			this.mStopButton = new System.Windows.Forms.Button();
			this.mTimer = new System.Windows.Forms.Timer(this.components);
			this.mUploadInProgressControl = new UploadInProgressControl();
			this.mUploadButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mCactus = new System.Windows.Forms.PictureBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.mCactusTimer = new System.Windows.Forms.Timer(this.components);
			this.mLevelTimer = new System.Timers.Timer();
			this.mOnAirLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.mLevelTimer)).BeginInit();
			this.SuspendLayout();
			// 
			// mTimeElapsedLabel
			// 
			this.mTimeElapsedLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.mTimeElapsedLabel.Location = new System.Drawing.Point(208, 80);
			this.mTimeElapsedLabel.Name = "mTimeElapsedLabel";
			this.mTimeElapsedLabel.Size = new System.Drawing.Size(128, 16);
			this.mTimeElapsedLabel.TabIndex = 24;
			this.mTimeElapsedLabel.Text = "Spot Length: 00:00";
			// 
			// mRightLevel
			// 
			this.mRightLevel.Location = new System.Drawing.Point(128, 40);
			this.mRightLevel.Name = "mRightLevel";
			this.mRightLevel.Size = new System.Drawing.Size(216, 8);
			this.mRightLevel.TabIndex = 23;
			// 
			// mLeftLevel
			// 
			this.mLeftLevel.Location = new System.Drawing.Point(128, 16);
			this.mLeftLevel.Name = "mLeftLevel";
			this.mLeftLevel.Size = new System.Drawing.Size(216, 8);
			this.mLeftLevel.TabIndex = 22;
			// 
			// mSongRadio
			// 
			this.mSongRadio.Checked = true;
			this.mSongRadio.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.mSongRadio.Location = new System.Drawing.Point(8, 80);
			this.mSongRadio.Name = "mSongRadio";
			this.mSongRadio.Size = new System.Drawing.Size(200, 16);
			this.mSongRadio.TabIndex = 19;
			this.mSongRadio.TabStop = true;
			this.mSongRadio.Text = "Applies to just this song";
			this.mSongRadio.CheckedChanged += new System.EventHandler(this.mSongRadio_CheckedChanged);
			// 
			// mArtistRadio
			// 
			this.mArtistRadio.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.mArtistRadio.ForeColor = System.Drawing.SystemColors.ControlText;
			this.mArtistRadio.Location = new System.Drawing.Point(8, 56);
			this.mArtistRadio.Name = "mArtistRadio";
			this.mArtistRadio.Size = new System.Drawing.Size(200, 24);
			this.mArtistRadio.TabIndex = 18;
			this.mArtistRadio.Text = "Applies to all songs by this artist";
			this.mArtistRadio.CheckedChanged += new System.EventHandler(this.mArtistRadio_CheckedChanged);
			// 
			// mRecordButton
			// 
			this.mRecordButton.BackColor = System.Drawing.SystemColors.Control;
			this.mRecordButton.Image = ((System.Drawing.Image)(resources.GetObject("mRecordButton.Image")));
			this.mRecordButton.Location = new System.Drawing.Point(8, 8);
			this.mRecordButton.Name = "mRecordButton";
			this.mRecordButton.Size = new System.Drawing.Size(48, 48);
			this.mRecordButton.TabIndex = 13;
			this.mRecordButton.Click += new System.EventHandler(this.mRecordButton_Click);
			// 
			// mPlayButton
			// 
			this.mPlayButton.BackColor = System.Drawing.SystemColors.Control;
			this.mPlayButton.Enabled = false;
			this.mPlayButton.Image = ((System.Drawing.Image)(resources.GetObject("mPlayButton.Image")));
			this.mPlayButton.Location = new System.Drawing.Point(64, 8);
			this.mPlayButton.Name = "mPlayButton";
			this.mPlayButton.Size = new System.Drawing.Size(48, 48);
			this.mPlayButton.TabIndex = 15;
			this.mPlayButton.Click += new System.EventHandler(this.mPlayButton_Click);
			// 
			// mStopButton
			// 
			this.mStopButton.BackColor = System.Drawing.SystemColors.Control;
			this.mStopButton.Image = ((System.Drawing.Image)(resources.GetObject("mStopButton.Image")));
			this.mStopButton.Location = new System.Drawing.Point(64, 8);
			this.mStopButton.Name = "mStopButton";
			this.mStopButton.Size = new System.Drawing.Size(48, 48);
			this.mStopButton.TabIndex = 14;
			this.mStopButton.Visible = false;
			this.mStopButton.Click += new System.EventHandler(this.mStopButton_Click);
			// 
			// mTimer
			// 
			this.mTimer.Tick += new System.EventHandler(this.mTimer_Tick);
			// 
			// mUploadInProgressControl
			// 
			this.mUploadInProgressControl.BackColor = System.Drawing.Color.White;
			this.mUploadInProgressControl.Location = new System.Drawing.Point(88, 8);
			this.mUploadInProgressControl.Name = "mUploadInProgressControl";
			this.mUploadInProgressControl.Size = new System.Drawing.Size(192, 120);
			this.mUploadInProgressControl.TabIndex = 25;
			this.mUploadInProgressControl.Visible = false;
			// 
			// mUploadButton
			// 
			this.mUploadButton.BackColor = System.Drawing.SystemColors.Control;
			this.mUploadButton.Image = ((System.Drawing.Image)(resources.GetObject("mUploadButton.Image")));
			this.mUploadButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.mUploadButton.Location = new System.Drawing.Point(256, 104);
			this.mUploadButton.Name = "mUploadButton";
			this.mUploadButton.Size = new System.Drawing.Size(96, 24);
			this.mUploadButton.TabIndex = 26;
			this.mUploadButton.Text = "Upload";
			this.mUploadButton.Click += new System.EventHandler(this.mUploadButton_Click);
			// 
			// mCancelButton
			// 
			this.mCancelButton.BackColor = System.Drawing.SystemColors.Control;
			this.mCancelButton.Image = ((System.Drawing.Image)(resources.GetObject("mCancelButton.Image")));
			this.mCancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.mCancelButton.Location = new System.Drawing.Point(152, 104);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.mCancelButton.Size = new System.Drawing.Size(96, 24);
			this.mCancelButton.TabIndex = 27;
			this.mCancelButton.Text = "Cancel";
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// mCactus
			// 
			this.mCactus.BackColor = System.Drawing.Color.Transparent;
			this.mCactus.Image = ((System.Drawing.Image)(resources.GetObject("mCactus.Image")));
			this.mCactus.Location = new System.Drawing.Point(288, 104);
			this.mCactus.Name = "mCactus";
			this.mCactus.Size = new System.Drawing.Size(28, 37);
			this.mCactus.TabIndex = 28;
			this.mCactus.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.Location = new System.Drawing.Point(280, 120);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(56, 16);
			this.panel1.TabIndex = 29;
			// 
			// mCactusTimer
			// 
			this.mCactusTimer.Tick += new System.EventHandler(this.mCactusTimer_Tick);
			// 
			// mLevelTimer
			// 
			this.mLevelTimer.SynchronizingObject = this;
			this.mLevelTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.mLevelTimer_Elapsed);
			// 
			// mOnAirLabel
			// 
			this.mOnAirLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.mOnAirLabel.ForeColor = System.Drawing.Color.Red;
			this.mOnAirLabel.Location = new System.Drawing.Point(208, 56);
			this.mOnAirLabel.Name = "mOnAirLabel";
			this.mOnAirLabel.Size = new System.Drawing.Size(72, 24);
			this.mOnAirLabel.TabIndex = 30;
			this.mOnAirLabel.Text = "On Air";
			this.mOnAirLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// RecordControl
			// 
			this.BackColor = System.Drawing.Color.LightSteelBlue;
			this.Controls.Add(this.mOnAirLabel);
			this.Controls.Add(this.mUploadButton);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.mCancelButton);
			this.Controls.Add(this.mRightLevel);
			this.Controls.Add(this.mLeftLevel);
			this.Controls.Add(this.mSongRadio);
			this.Controls.Add(this.mArtistRadio);
			this.Controls.Add(this.mRecordButton);
			this.Controls.Add(this.mPlayButton);
			this.Controls.Add(this.mStopButton);
			this.Controls.Add(this.mCactus);
			this.Controls.Add(this.mTimeElapsedLabel);
			this.Controls.Add(this.mUploadInProgressControl);
			this.Name = "RecordControl";
			this.Size = new System.Drawing.Size(376, 136);
			((System.ComponentModel.ISupportInitialize)(this.mLevelTimer)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void setupAudioTools() 
		{
			// Runs once per control; later calls return at once and keep the device and format
			// chosen the first time.
			if (fSetupComplete) {
				return;
			}
			fSetupComplete = true;

			Logger.log("Setting up recorder");
			mRec = new AudioCtl.CAudioRecordClass();
			mRec.SetCode("YOUR-AUDIOCTL-LICENSE-CODE");
			// The first device is used when any exist, unless the loop below finds the device
			// saved in the settings.
			if (mRec.GetDeviceCount() > 0) {
				mRec.DeviceIndex = 0;
			}
			mRec.FILEFORMAT = AudioCtl.FILEFORMAT.FF_WAVE;
			int cnt = mRec.GetDeviceCount();
			string deviceName = Configuration.getString("device");
			// The loop doesn't break, so if two devices share the saved name, the last one wins.
			for (int i = 0; i<cnt; i++) {
				if (mRec.GetDeviceName(i).Equals(deviceName)) {
					mRec.DeviceIndex = i;
				}
			}

			Logger.log("Starting format: "+mRec.WaveFormatName);
			// Keeps the first format whose name contains all three markers; if none does, the loop
			// ends with the last format selected.
			for (int j=0; j<mRec.WaveFormatCount; j++) {
				mRec.WaveFormatIdx = j;
				Logger.log("Format: "+mRec.WaveFormatName);
				if (mRec.WaveFormatName.IndexOf("44kHz")!=-1
					&& mRec.WaveFormatName.IndexOf("56k")!=-1
					&& mRec.WaveFormatName.IndexOf("Mono")!=-1) {
					break;
				}
			}				
			Logger.log("Selected format: "+mRec.WaveFormatName);
		}

		/// <summary>
		/// Sets the recorder up on first use, so callers can get it before the control is ever
		/// shown.
		/// </summary>
		public AudioCtl.CAudioRecord getRecorder() {
			setupAudioTools();
			return mRec;
		}

		public void prepareToShow() {
			// prepare to show the window
			mPlayButton.Enabled = false;
			mTimeElapsedLabel.Text = "Spot Length: 00:00";
			mUploadButton.Enabled = false;
			setupAudioTools();
			// Recording into "nul" keeps the input running so the level meters move, without
			// saving anything; setupAudioTools must come first because it creates mRec.
			mRec.SetOutputFileName("nul");
			mRec.StartRecord(2, 22050);
			mOnAirLabel.Visible = false;
			mLevelTimer.Start(); 
		}

		/// <summary>
		/// Uses mRec, so this must follow prepareToShow or getRecorder.
		/// </summary>
		public void prepareToHide() {
			mLevelTimer.Stop();
			mRec.StopRecord();
		}

		private void mRecordButton_Click(object sender, System.EventArgs e)
		{
			Logger.log("Record button click");
			mRecordButton.Enabled = false;
			mStopButton.Enabled = true;
			mStopButton.Visible = true;
			// The stop button covers the record button in the same spot; Stop hides it again,
			// which uncovers the button underneath.
			mStopButton.Location = mRecordButton.Location;
			mStopButton.BringToFront();
			mPlayButton.Enabled = false;
			mUploadButton.Enabled = true;

			mOnAirLabel.Visible = true;
			mTimeElapsedLabel.Visible = true;
			mTimer.Start();
				
			Logger.log("Setting filename to "+mFilename);
			// The "nul" monitoring recording is stopped before the output is switched to the spot
			// file.
			mRec.StopRecord();
			mRec.SetOutputFileName(mFilename);
			mRec.StartRecord(2, 22050);
			isRecording = true;
		}

		private void mStopButton_Click(object sender, System.EventArgs e)
		{
			Logger.log("stop button click");
			// Also reached from play() through the window thread once playback ends; the state
			// flags are changed under the same lock as play() and the level timer.
			lock(this) {
				// Ending a recording returns to "nul" monitoring and starts the cactus animation;
				// ending playback stops the player, and clearing isPlaying also ends play()'s
				// polling loop.
				if (isRecording) {
					mRec.StopRecord();	
					mRec.SetOutputFileName("nul");
					mRec.StartRecord(2, 22050);
					mOnAirLabel.Visible = false;
					mTimeElapsedLabel.Visible = false;
					mCactusTimer.Start();
					isRecording = false;
				} else if (isPlaying) {
					mPlayer.StopPlay();
					isPlaying = false;
				}
				mTimer.Stop();
				mStopButton.Visible = false;
				mStopButton.Enabled = false;
				mRecordButton.Enabled = true;
				mPlayButton.Enabled = true;
				mUploadButton.Enabled = true;
			}
		}

		private void mPlayButton_Click(object sender, System.EventArgs e)
		{
			Logger.log("Play button click");
			mPlayButton.Enabled = false;
			mRecordButton.Enabled = false;
			mStopButton.Enabled = true;
			mStopButton.Visible = true;
			mStopButton.Location = mPlayButton.Location;
			mStopButton.BringToFront();
			mTimer.Start();
			// Polling runs off the window thread, so the UI and its timers keep running during
			// playback.
			ThreadStart ts = new ThreadStart(play);
			Thread t = new Thread(ts);
			t.Start();
		}

		/// <summary>
		/// Runs on a worker thread and polls every 100 ms until the play time reaches the total
		/// time or Stop ends the playback, then waits 500 ms. A playback that ended on its own is
		/// then stopped on the window thread, which owns the buttons and timers, unless the
		/// program is quitting.
		/// </summary>
		private void play()
		{
			lock(this) {
				isPlaying = true;
			}
			mPlayer.PlayFile(mFilename);
			while(isPlaying && mPlayer.GetPlayTime() < mPlayer.GetTotalTime()) {
				Thread.Sleep(100);
			}
			Thread.Sleep(500);
			if (isPlaying && !MainForm.fQuitting) {
				Invoke(new EventHandler(mStopButton_Click), new object[] { null, null });
			}
		}

		public bool isArtistRadioChecked() {
			return mArtistRadio.Checked;
		}

		private void mArtistRadio_CheckedChanged(object sender, System.EventArgs e)
		{
			// Keeps the two radios exclusive; clearing the other radio fires its handler, which
			// does nothing because that radio's Checked is then false.
			if (mArtistRadio.Checked) {
				mSongRadio.Checked = false;
			}
		}

		private void mSongRadio_CheckedChanged(object sender, System.EventArgs e)
		{
			if (mSongRadio.Checked) {
				mArtistRadio.Checked = false;
			}
		}

		public void cancel() {
			mCancelButton_Click(null, null);
		}

		/// <summary>
		/// Stops any recording or playback before MainForm closes the recorder.
		/// </summary>
		private void mCancelButton_Click(object sender, System.EventArgs e)
		{
			mStopButton_Click(null, null);
			MainForm.instance().closeRecorder();
		}

		private void mUploadButton_Click(object sender, System.EventArgs e)
		{
			// Stops first, so no recording or playback is running when the upload starts;
			// doneUpload is passed as the callback for when the upload ends.
			mStopButton_Click(null, null);
			ITunesAPI.Unpause();
			mUploadInProgressControl.BringToFront();
			mUploadInProgressControl.Show();
			SpotAPI.uploadSpot(new SpotAPI.doneUploadCallback(doneUpload));
		}

		public void doneUpload()
		{
			Logger.log("MainForm::doneUpload (callback)");
			Logger.log("closing upload form");
			mUploadInProgressControl.Hide();
			Logger.log("closed");
			if (mUploadThread != null)
				mUploadThread = null;
			Logger.log("Closing the recorder");
			ITunesWatcher.instance().repostCurrentTrack();
			MainForm.instance().closeRecorder();
		}

		private void mTimer_Tick(object sender, System.EventArgs e)
		{
			// Same end-of-playback test as play(). Stop clears isPlaying and stops this timer, so
			// only the first check to see the end acts on it.
			if (isPlaying) {
				try {
					if (mPlayer.GetPlayTime()>=mPlayer.GetTotalTime()) {
						// stopped on its own
						Thread.Sleep(1000);
						mStopButton_Click(null, null);
					}
				}
				catch (Exception ex) {
					Logger.log("Exception while checking the play state -- Vista bug? "+ex);
				}	
			} else if (isRecording) {
				int secs = (int)mRec.GetRecordTime(); 
				// Past 90 whole seconds (91, for example), the recording is stopped and an alert
				// is shown, unless the noCutoff setting is true.
				if (secs>90 && !Configuration.getBool("noCutoff", false)) {
					mStopButton_Click(null, null);
					AlertForm.show("You've exceeded the maximum time limit for a spot " +
						"(90 seconds). Please help us keep spots short n' sweet!");
					return;
				}

				// show how long the recording has been running
				int mins;
				// For 75 seconds this gives mins 1 and secs 15, so the label reads "Spot Length:
				// 01:15"; 5 seconds reads "00:05". The fixed leading 0 fits minutes below 10,
				// which the cap keeps.
				mins = secs/60;
				secs = secs%60;
				mTimeElapsedLabel.Text = "Spot Length: 0" 
					+ mins + ":" + (secs<10?"0":"")+ secs;
				mTimeElapsedLabel.Visible = true;

				// make "on air" light shimmer
				if (mOnAirLabel.ForeColor.R <= 100 || fRedRising) {
					fRedRising = true;
					mOnAirLabel.ForeColor = Color.FromArgb(
						mOnAirLabel.ForeColor.A,
						Math.Min(255, mOnAirLabel.ForeColor.R + 10),
						mOnAirLabel.ForeColor.G, 
						mOnAirLabel.ForeColor.B);
				}
				if (mOnAirLabel.ForeColor.R == 255 || !fRedRising) {
					fRedRising = false;
					mOnAirLabel.ForeColor = Color.FromArgb(
						mOnAirLabel.ForeColor.A,
						Math.Max(0, mOnAirLabel.ForeColor.R - 10),
						mOnAirLabel.ForeColor.G, 
						mOnAirLabel.ForeColor.B);
				}
			}
		}

		private void mCactusTimer_Tick(object sender, System.EventArgs e)
		{
			// From Y 104 the cactus climbs 7 px a tick (97, 90, 83, 76, 69), holds at 69 for a
			// second, then drops 7 px a tick to 111. That is past the upload button's Y of 104, so
			// the velocity resets, the timer stops and the final move puts it back at 104.
			if (mCactus.Location.Y > mUploadButton.Location.Y) {
				mCactusVelocity = -7;
				mCactusTimer.Stop();
			} else {
				if (mCactusVelocity == 0 && mCactusPauseStart.AddSeconds(1) <= DateTime.Now) {
					mCactusVelocity = 7;
				} else if (mCactusVelocity != 0){
					if (mCactus.Location.Y + mCactus.Height - 5 <= mUploadButton.Location.Y) {
						mCactusVelocity = 0;
						mCactusPauseStart = DateTime.Now;
					}
				}
			}
			mCactus.SetBounds(mCactus.Location.X,
				              mCactus.Location.Y+mCactusVelocity,
				              mCactus.Width,
				              mCactus.Height);
		}

		private void mLevelTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			lock (this) {
				if (isPlaying) {
					// Playback levels are clamped straight to 0–100. Input levels are scaled from
					// a 0–32768 range and then boosted: 16384 gives 50, then 80.
					mLeftLevel.Value = Math.Max(0, Math.Min(100, mPlayer.GetLeftOutputLevel()));
					mRightLevel.Value = Math.Max(0, Math.Min(100, mPlayer.GetRightOutputLevel()));
				} else {
					mLeftLevel.Value = adjustLevel(100 * mRec.GetLeftInputLevel() / 32768);
					mRightLevel.Value = adjustLevel(100 * mRec.GetRightInputLevel() / 32768);
				}
			}
		}

		/// <summary>
		/// Multiplies by 1.6 and caps at 100, so 62 gives 99 and 63 or more gives a full bar.
		/// </summary>
		private static int adjustLevel(int inLevel) {
			return (int) Math.Min(100, inLevel * 1.6);
		}
	}
}
