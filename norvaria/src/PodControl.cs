/*
 * Lists iTunes playlists, sends the chosen one's track titles and artists to SpotAPI, and builds a
 * new iTunes playlist with a downloaded spot added after each track the reply names. activate
 * fills the drop-down. The button click copies the selection into mSelectedPlaylist and starts
 * spotPlaylist on a new thread, which it registers with MainForm. The worker reads only that field
 * and makes every UI change through Invoke with the private delegates. The settings, feedback and
 * logout buttons forward to MainForm's handlers.
 */
using System;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;

using iTunesLib;

using norvaria.NorvaRia;

namespace norvaria
{
	/// <summary>
	/// Summary description for PodControl.
	/// </summary>
	public class PodControl : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Holds the latest worker thread; each click replaces it, and the disabled button keeps a
        /// second worker from starting until the first one's finally block runs.
        /// </summary>
        protected Thread mSpotThread = null;
        /// <summary>
        /// Written on the window thread just before the worker starts, so the worker never reads
        /// the combo box from its own thread.
        /// </summary>
        protected string mSelectedPlaylist = null;

        /// <summary>
        /// Marks generated playlists. activate hides names ending in it, and spotPlaylist appends
        /// it to the source name, so "Road Trip" becomes "Road Trip - NorvaRia".
        /// </summary>
        public static string kSpotSuffix = " - NorvaRia";

        /// <summary>
        /// Caps both the tracks sent and the progress maximum; a 250-track playlist is cut to its
        /// first 100 once the user agrees.
        /// </summary>
        public static int kMaxPlaylistSize = 100;

        /// <summary>
        /// Invoke targets: stringCallback re-enters setStatus, askCallback wraps AlertForm and
        /// hands its bool back to the worker, and simpleCallback carries small anonymous UI blocks.
        /// </summary>
        private delegate void stringCallback(string inText);
        private delegate bool askCallback(string inText);
        private delegate void simpleCallback();

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;


        public PodControl()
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
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}



        private System.Windows.Forms.Button mLogoutButton;
        private System.Windows.Forms.Button mSettingsButton;
        private System.Windows.Forms.Button mFeedbackButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label mStatusLabel;
        private System.Windows.Forms.ProgressBar mProgressBar;
        private System.Windows.Forms.Button mCreatedSpottedPlaylistButton;
        private System.Windows.Forms.ComboBox mPlaylistPopup;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.Label label5;
        #region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PodControl));
			this.mLogoutButton = new System.Windows.Forms.Button();
			this.mSettingsButton = new System.Windows.Forms.Button();
			this.mFeedbackButton = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.mStatusLabel = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.mProgressBar = new System.Windows.Forms.ProgressBar();
			this.mCreatedSpottedPlaylistButton = new System.Windows.Forms.Button();
			this.mPlaylistPopup = new System.Windows.Forms.ComboBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mLogoutButton
			// 
			this.mLogoutButton.BackColor = System.Drawing.SystemColors.Control;
			this.mLogoutButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.mLogoutButton.Image = ((System.Drawing.Image)(resources.GetObject("mLogoutButton.Image")));
			this.mLogoutButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.mLogoutButton.Location = new System.Drawing.Point(264, 352);
			this.mLogoutButton.Name = "mLogoutButton";
			this.mLogoutButton.Size = new System.Drawing.Size(80, 23);
			this.mLogoutButton.TabIndex = 5;
			this.mLogoutButton.Text = "Logout...";
			this.mLogoutButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.mLogoutButton.Click += new System.EventHandler(this.mLogoutButton_Click);
			// 
			// mSettingsButton
			// 
			this.mSettingsButton.BackColor = System.Drawing.SystemColors.Control;
			this.mSettingsButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.mSettingsButton.Image = ((System.Drawing.Image)(resources.GetObject("mSettingsButton.Image")));
			this.mSettingsButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.mSettingsButton.Location = new System.Drawing.Point(8, 352);
			this.mSettingsButton.Name = "mSettingsButton";
			this.mSettingsButton.Size = new System.Drawing.Size(80, 23);
			this.mSettingsButton.TabIndex = 3;
			this.mSettingsButton.Text = "Settings...";
			this.mSettingsButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.mSettingsButton.Click += new System.EventHandler(this.mSettingsButton_Click);
			// 
			// mFeedbackButton
			// 
			this.mFeedbackButton.BackColor = System.Drawing.SystemColors.Control;
			this.mFeedbackButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.mFeedbackButton.Image = ((System.Drawing.Image)(resources.GetObject("mFeedbackButton.Image")));
			this.mFeedbackButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.mFeedbackButton.Location = new System.Drawing.Point(136, 352);
			this.mFeedbackButton.Name = "mFeedbackButton";
			this.mFeedbackButton.Size = new System.Drawing.Size(88, 23);
			this.mFeedbackButton.TabIndex = 4;
			this.mFeedbackButton.Text = "Feedback...";
			this.mFeedbackButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.mFeedbackButton.Click += new System.EventHandler(this.mFeedbackButton_Click);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.Controls.Add(this.mStatusLabel);
			this.panel1.Controls.Add(this.label5);
			this.panel1.Controls.Add(this.pictureBox3);
			this.panel1.Controls.Add(this.label4);
			this.panel1.Controls.Add(this.pictureBox2);
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Controls.Add(this.mProgressBar);
			this.panel1.Controls.Add(this.mCreatedSpottedPlaylistButton);
			this.panel1.Controls.Add(this.mPlaylistPopup);
			this.panel1.Location = new System.Drawing.Point(16, 24);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(320, 320);
			this.panel1.TabIndex = 28;
			// 
			// mStatusLabel
			// 
			this.mStatusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.mStatusLabel.Location = new System.Drawing.Point(32, 200);
			this.mStatusLabel.Name = "mStatusLabel";
			this.mStatusLabel.Size = new System.Drawing.Size(280, 32);
			this.mStatusLabel.TabIndex = 32;
			this.mStatusLabel.Text = "Status";
			this.mStatusLabel.Visible = false;
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.label5.Location = new System.Drawing.Point(72, 248);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(192, 32);
			this.label5.TabIndex = 40;
			this.label5.Text = "Sync your iPod to get the new spotted playlist!";
			// 
			// pictureBox3
			// 
			this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
			this.pictureBox3.Location = new System.Drawing.Point(16, 240);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(48, 48);
			this.pictureBox3.TabIndex = 39;
			this.pictureBox3.TabStop = false;
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.label4.Location = new System.Drawing.Point(72, 96);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(192, 32);
			this.label4.TabIndex = 38;
			this.label4.Text = "Click \"Create Spotted Playlist\" and we\'ll create a new playlist with spots!";
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(16, 96);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(48, 48);
			this.pictureBox2.TabIndex = 37;
			this.pictureBox2.TabStop = false;
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.label3.Location = new System.Drawing.Point(80, 40);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(200, 16);
			this.label3.TabIndex = 36;
			this.label3.Text = "Select a playlist to spot:";
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(24, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(200, 16);
			this.label1.TabIndex = 35;
			this.label1.Text = "To add Spots to your iPod:";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(16, 32);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(48, 48);
			this.pictureBox1.TabIndex = 34;
			this.pictureBox1.TabStop = false;
			// 
			// mProgressBar
			// 
			this.mProgressBar.Location = new System.Drawing.Point(32, 176);
			this.mProgressBar.Name = "mProgressBar";
			this.mProgressBar.Size = new System.Drawing.Size(248, 16);
			this.mProgressBar.TabIndex = 31;
			this.mProgressBar.Visible = false;
			// 
			// mCreatedSpottedPlaylistButton
			// 
			this.mCreatedSpottedPlaylistButton.BackColor = System.Drawing.SystemColors.Control;
			this.mCreatedSpottedPlaylistButton.Location = new System.Drawing.Point(88, 128);
			this.mCreatedSpottedPlaylistButton.Name = "mCreatedSpottedPlaylistButton";
			this.mCreatedSpottedPlaylistButton.Size = new System.Drawing.Size(152, 23);
			this.mCreatedSpottedPlaylistButton.TabIndex = 2;
			this.mCreatedSpottedPlaylistButton.Text = "Create Spotted Playlist";
			this.mCreatedSpottedPlaylistButton.Click += new System.EventHandler(this.mCreatedSpottedPlaylistButton_Click);
			// 
			// mPlaylistPopup
			// 
			this.mPlaylistPopup.BackColor = System.Drawing.SystemColors.Control;
			this.mPlaylistPopup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mPlaylistPopup.Location = new System.Drawing.Point(80, 56);
			this.mPlaylistPopup.Name = "mPlaylistPopup";
			this.mPlaylistPopup.Size = new System.Drawing.Size(168, 21);
			this.mPlaylistPopup.TabIndex = 1;
			// 
			// PodControl
			// 
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.mLogoutButton);
			this.Controls.Add(this.mSettingsButton);
			this.Controls.Add(this.mFeedbackButton);
			this.Name = "PodControl";
			this.Size = new System.Drawing.Size(365, 390);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public void activate()
		{
		    // Clearing first keeps repeated activate calls from listing the same names twice.
		    mPlaylistPopup.Items.Clear();
		    
		    IITPlaylistCollection playlists = ITunesAPI.getPlaylists();
		    foreach (IITPlaylist p in playlists)
		    {
		        // Leaving generated playlists out of the list keeps one from being spotted again.
		        if (!p.Name.EndsWith(kSpotSuffix))
                    mPlaylistPopup.Items.Add(p.Name);
		    }
		    // Assumes at least one playlist survives the filter; with an empty list this setter
		    // throws.
		    mPlaylistPopup.SelectedIndex = 0;
		}

        private void mCreatedSpottedPlaylistButton_Click(object sender, EventArgs e)
        {
		    // Disabled before the worker starts; only the worker's finally block re-enables it.
		    mCreatedSpottedPlaylistButton.Enabled = false;
		    mProgressBar.Visible = true;
		    mStatusLabel.Visible = true;
		    mStatusLabel.Text = "";
		    mProgressBar.Value = 0;
		    mSelectedPlaylist = (mPlaylistPopup.SelectedItem == null ? "" : mPlaylistPopup.SelectedItem.ToString());
		    ThreadStart tsDelegate = new ThreadStart(spotPlaylist);
		    mSpotThread = new Thread(tsDelegate);
		    mSpotThread.Start();
		    MainForm.instance().addWorker(mSpotThread);
        }
		
		/// <summary>
		/// Runs on the worker thread and shows its progress through the window thread. A failure
		/// ends in the status; the finally block always re-enables the button and hides the
		/// progress bar, even on early return or exception, unless the program is quitting.
		/// </summary>
		private void spotPlaylist()
		{
			try
			{
			    // Looked up by name again, because the playlist may have been renamed or removed
			    // since activate filled the list.
			    IITPlaylist p = ITunesAPI.getPlaylistNamed(mSelectedPlaylist);
		    
			    if (p == null)
			    {
				    setStatus("The selected playlist could not be found!");
				    return;
			    }
		    
			    string playlistName = mSelectedPlaylist + kSpotSuffix;
			    IITPlaylist spottedPlaylist = ITunesAPI.getPlaylistNamed(playlistName);
		    
			    // ask the user what happens next
			    if (spottedPlaylist != null)
			    {
				    // Invoke blocks the worker until the dialog closes and returns its choice.
				    // Cancelling returns early, and finally still restores the button.
				    if (!(bool)Invoke(new askCallback(AlertForm.showWithOKCancelReturnOK), "A version of this playlist with spots already exists. If you continue, the playlist \"" + playlistName + "\" will be replaced with a new version."))
					    return;
			    }
			    if (p.Tracks.Count > kMaxPlaylistSize)
			    {
				    if (!(bool)Invoke(new askCallback(AlertForm.showWithOKCancelReturnOK), "The selected playlist is too large to spot. If you continue, only the first " + kMaxPlaylistSize + " will be spotted."))
					    return;
			    }
			    // The maximum is min(track count, cap): 40 tracks gives 40, and 250 gives 100.
			    // This matches the number of progress steps when the reply has one id per song.
			    Invoke(new simpleCallback(delegate { mProgressBar.Maximum = p.Tracks.Count > kMaxPlaylistSize ? kMaxPlaylistSize : p.Tracks.Count; }));
			    setStatus("Sending playlist data to NorvaRia");
		        
		        // assemble the official playlist data structures
		        
		        PlaylistInfo data = new PlaylistInfo();
			    // Sized the same way, so the loop below stops once it has filled the first
			    // kMaxPlaylistSize tracks.
			    data.songs = new SongInfo[ Math.Min(kMaxPlaylistSize, p.Tracks.Count) ];
                int count = 0;
                
                Logger.log("building playlistinfo");

                // order should be maintained on both ends
                IITTrack[] iTracks = new IITTrack [ p.Tracks.Count ];

                // iTracks and data.songs are filled at the same index, so spot_ids[i] in the reply
                // lines up with iTracks[i].
                foreach (IITTrack track in p.Tracks)
                {
                    if (count >= data.songs.Length)
                        break;

                    SongInfo theSong = new SongInfo();
                    
                    theSong.title = track.Name;
                    theSong.artist  = track.Artist;
                    
                    iTracks[count] = track;
                    data.songs[count++] = theSong;
                }
                Logger.log("calling api method");
		        SpotPlaylistResponse response = SpotAPI.SpotPlaylist(data);
		        Logger.log("api result received");

			    // Anything but a 200 result with spot ids leaves an earlier copy as it was; it is
			    // thrown so that every failure reaches the same status below.
			    if (response != null && response.result.result_code == 200 && response.spot_ids != null)
			    {
				    if (spottedPlaylist != null) // delete and create a new playlist to reposition it in the list
					    ITunesAPI.deletePlaylist(spottedPlaylist);
				    // Created fresh and then cast to IITUserPlaylist below so tracks and files can
				    // be added to it.
				    spottedPlaylist = ITunesAPI.addPlaylistNamed(playlistName);
				    // add the songs and download/add the spots as we go
				    for (int i = 0; i < response.spot_ids.Length; i++)
				    {
					    // Indexes by spot id position, so the reply must hold no more ids than the
					    // songs sent.
					    IITTrack track = iTracks[i];
					    // The cap is kMaxPlaylistSize, which also bounds the maximum, so the value never
					    // exceeds it.
					    Invoke(new simpleCallback(delegate {
						    if (mProgressBar.Value < kMaxPlaylistSize)
						        mProgressBar.Value += 1;
					    }));

					    // Each status change blocks the worker briefly while the label updates on
					    // the window thread.
					    setStatus("Looking for spots for \"" + track.Name + "\"");

					    // first copy the song into the spot playlist
					    int spotID = response.spot_ids[i];
	                    object wrapped_track = track;
					    ((IITUserPlaylist)spottedPlaylist).AddTrack(ref wrapped_track);
					    
					    // An id of -1 means no spot, so only the track itself is copied.
					    if (spotID != -1)
					    {
						    // download spot
						    Logger.log("There is a valid spot for this song (id " + spotID + ")");
						    // waitDownload blocks the worker until the file exists. This puts the
						    // spot directly after its track in the playlist before the next track
						    // is added.
						    DownloadedSpot downloadedSpot = SpotAPI.downloadSpotForID(spotID, false);
						    
						    // wait for the download to complete just so that we can add it to the playlist
						    downloadedSpot.waitDownload();

						    // must be done on this thread (is that a deadlock risk?)
						    ((IITUserPlaylist)spottedPlaylist).AddFile(downloadedSpot.getPath());
					    }
				    }
			    }
			    else
			    {
				    // Sends this case to the same catch and status as a network or API exception.
				    throw new Exception("spot_playlist returned no spots");
			    }
    			
			    Logger.log("Done with playlist");
			    setStatus("Done. Sync the playlist \"" + playlistName + "\" to your iPod!");
			}
			catch (Exception e)
			{
				Logger.log("Couldn't spot the playlist: " + e.ToString());
				// While quitting, setStatus is skipped because it would Invoke onto a form that
				// may be closing.
				if (!MainForm.fQuitting)
					setStatus("The playlist could not be spotted. Please try again later.");
			}
			finally
			{
				if (!MainForm.fQuitting)
				{
					// Runs on the window thread. The label stays visible with the final status,
					// while the progress bar hides.
					Invoke(new simpleCallback(delegate {
						mCreatedSpottedPlaylistButton.Enabled = true;
						mProgressBar.Visible = false;
					}));
				}
			}
		}

		/// <summary>
		/// Any thread can set the status; it re-invokes itself on the window thread.
		/// </summary>
		private void setStatus(string inText)
		{
			// On a worker thread this is true, so the method re-invokes itself with the same text.
			// That second call runs on the window thread, sees false and sets the label. Invoke is
			// synchronous, so the caller waits.
			if (mStatusLabel.InvokeRequired)
			{
				Invoke(new stringCallback(setStatus), new object[] { inText });
				return;
			}
			mStatusLabel.Text = inText;
		}


        //==============================================================================
        private void mSettingsButton_Click(object sender, System.EventArgs e)
        {
            // Delegates to the MainForm instance, so these buttons behave exactly like MainForm's
            // own.
            MainForm.instance().mSettingsButton_Click(sender, e);
        }

        //------------------------------------------------------------------------------
        private void mFeedbackButton_Click(object sender, System.EventArgs e)
        {
            MainForm.instance().mFeedbackButton_Click(sender, e);
        }

        //------------------------------------------------------------------------------
        private void mLogoutButton_Click(object sender, System.EventArgs e)
        {
            MainForm.instance().mLogoutButton_Click(sender, e);
        }

    }
	
}
