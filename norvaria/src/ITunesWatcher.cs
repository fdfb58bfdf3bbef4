/*
 * Runs a background thread that polls the player through ITunesAPI and puts downloaded spots
 * between tracks. The thread sleeps 1000 ms between polls, or 100 ms in a track's last ten
 * seconds. When the title or artist changes, poll calls trackChanged. trackChanged either plays a
 * spot that is already downloaded, pausing the player first, or asks SpotAPI.NowPlaying for a
 * spot, tells MainController, and downloads any spot it gets. When a spot ends,
 * spotDidFinishPlaying reports it, unpauses the player unless the playlist has ended, and notifies
 * MainController. The f-prefixed flags and mCurrentDownloadedSpot are shared between the watcher
 * thread and callers, and only fOnHold is read and written under a lock.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.Mail;
 using System.Threading;
using iTunesLib;

namespace norvaria 
{
    public class ITunesWatcher 
    {
        /// <summary>
        /// Used only by the constructor, to send an empty call through mainForm.Invoke.
        /// </summary>
        delegate void simpleCallback();
        /// <summary>
        /// Each constructor call overwrites this, so instance() returns the most recently built
        /// watcher, or null before any is built.
        /// </summary>
        protected static ITunesWatcher sInstance = null;

        //how long (in seconds) the fade out should last
        protected static int kFadeOutSeconds = 5;

        protected MainForm mainForm;

        protected bool haveSpot = false;
        /// <summary>
        /// While true, poll, trackChanged and spotDidFinishPlaying return at once, so no state
        /// changes.
        /// </summary>
        protected bool fOnHold = false;
    
        protected bool alwaysPlayCurrentSpot = false;
        protected DateTime currentTrackStarted = DateTime.Now;

		protected bool currentTrackPaused;


        protected int mLastSpotID;
        protected string mLastSpotName;
        protected int mLastSpotDJID;
        protected string mLastNorvaRiaName;
        protected string mLastNorvaRiaLink;

        protected string mLastSpotLink;
        protected string mLastSpotPage;

        protected String mSpotFileName;


        /// <summary>
        /// Set in the last ten seconds of a track. It cuts the loop's sleep to 100 ms, and
        /// trackChanged needs it (or a mandatory spot) to play the waiting spot.
        /// </summary>
        protected bool fWatchingClosely = false;

        /// <summary>
        /// Guards the playlist-ended branch in poll, so the player being paused for a spot does not
        /// count as the end of the playlist.
        /// </summary>
        protected bool fPlayingSpot = false;
        /// <summary>
        /// True only while a successfully downloaded spot is waiting for the next track change.
        /// </summary>
        protected bool fHaveSpot = false;

        /// <summary>
        /// Makes the stopped-player branch in poll run once per stop, and keeps
        /// spotDidFinishPlaying from unpausing the player after the playlist is over.
        /// </summary>
        protected bool fDoneWithPlaylist = false;

        /// <summary>
        /// Owned by the watcher: dealloc is called before it is replaced in trackChanged and when
        /// the loop exits.
        /// </summary>
        protected DownloadedSpot mCurrentDownloadedSpot = null;

        /// <summary>
        /// Last seen title and artist, with nulls replaced by empty strings and NUL characters
        /// removed. poll compares them with the live track to detect a change.
        /// </summary>
        protected String mCurrentTrackName;
        protected String mCurrentArtist;

        /// <summary>
        /// Win32 wave-out volume; dwVolume holds the left channel in its low word and the right
        /// channel in its high word.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint="waveOutSetVolume")]
        public extern static int waveOutSetVolume(
           IntPtr hwo, 
           uint dwVolume); 

        /// <summary>
        /// Refreshed after each successful player-state read in poll.
        /// </summary>
        protected DateTime lastSuccessfulEventTime = DateTime.MinValue;

        /// <summary>
        /// Becomes the instance, waits until the window thread is free and starts the watcher loop
        /// on a thread of its own. By then the main window's controls have their handles on the
        /// window thread (Mono answers InvokeRequired false for a control without one), so the
        /// first track is shown through that thread.
        /// </summary>
        public ITunesWatcher(MainForm inMainForm)
        {
            mainForm = inMainForm;
            sInstance = this;
            mainForm.Invoke(new simpleCallback(delegate { }));
            // A new Thread is a foreground thread by default, so it keeps the process alive until
            // go returns, which happens after logout.
            Thread watcherThread = new Thread(new ThreadStart(go));
            watcherThread.Start();
        }

        public static ITunesWatcher instance() {
            return sInstance;
        }

        public void setIsOnHold(bool inVal)
        {
            lock (this)
            {
                fOnHold = inVal;
            }
        }

        public bool isOnHold()
        {
            bool ret;

            lock (this)
            { 
                ret = fOnHold;
            }

            return ret;
        }

        protected void go() 
        {
            Logger.log("I'm a little ITunesWatcherThread. Short and stout.");

            // A failure here is reported, but the polling loop below still starts.
            try
            {
                //must call this to throw an early exception if we can't talk to iTunes
                ITunesAPI.getPlayerState(true);
            }
            catch (Exception ex)
            {
                MajorErrorHandler.happened(
           "trying to talk to iTunes. Most times, this can be resolved by reinstalling or updating iTunes. No really, it works for almost everybody! Please download iTunes from http://www.apple.com/itunes and reinstall it",
          ex);
            }

            // Each poll failure is caught and reported, so only logout ends the loop. After that,
            // any downloaded spot is released.
            while (!LoginModel.isLoggedOut())
            {
                try {
                poll();
                }
                catch (Exception ex)
                {
                    MajorErrorHandler.happened("talking to iTunes", ex);
                }

                if (fWatchingClosely)
                    Thread.Sleep(100);
                else 
                    Thread.Sleep(1000);
            }

            Logger.log("ITunesWatcherThread shutting down");
            if (mCurrentDownloadedSpot != null) {
                mCurrentDownloadedSpot.dealloc();
            }
        }



        /// <summary>
        /// Reads the player state once per call. A stop is handled as the end of the playlist. In
        /// any state other than playing it returns early. While playing, it compares the current
        /// title and artist with the stored ones to detect a change or a track nearly over.
        /// </summary>
        protected void poll() {
            try
            {
                if (isOnHold())
                    return;

                iTunesLib.ITPlayerState state = ITunesAPI.getPlayerState(false);

                //if that call worked, iTunes is running
                lastSuccessfulEventTime = DateTime.Now;

                // Passing a null track to trackChanged can still play a waiting spot, but it
                // fetches nothing new. Setting fDoneWithPlaylist afterwards keeps the next polls
                // of the same stop out of this branch.
                if ((state == ITPlayerState.ITPlayerStateStopped) && !fDoneWithPlaylist && !fPlayingSpot)
                {
                    Logger.log("playlist just ended");
                    trackChanged(null);
                    fDoneWithPlaylist = true;
                    return;
                }
            
                //only play when itunes is playing. fOnHold means we're not listening at all
                //when it's stopped or fast-forwarding
                if (state != ITPlayerState.ITPlayerStatePlaying)
                    return;

                // The player reports playing while a spot is on, so playback has resumed, and the
                // spot is stopped.
                if (isPlayingSpot()) {
                    Logger.log("interrupting track change");
                    mCurrentDownloadedSpot.stopPlaying();
                }

                fDoneWithPlaylist = false;

                ITunesAPI.getPlayerPosition();
            
                iTunesLib.IITTrack currentTrack = ITunesAPI.getCurrentTrack(true);
                if (currentTrack==null)
                    return;
            
                string trackName;
                string artist;
                int secondsRemaining;	

                trackName = currentTrack.Name;
                artist = currentTrack.Artist;
                // For example, a Duration of 200 and a position of 192 gives 8 seconds left, which
                // selects the close-watching branch below.
                secondsRemaining = currentTrack.Duration - ITunesAPI.getPlayerPosition(true);
            

                if (trackName == null) trackName = "";
                if (artist == null) artist = "";

                //delete null chars that a windows bug might put in the name
                trackName = trackName.Replace(((char) 0).ToString(), "");
                artist = artist.Replace(((char) 0).ToString(), "");
            
            
                // Before the first track is stored, mCurrentTrackName is null, and Equals(null) is
                // false, so the first playing poll always counts as a change.
                if (!trackName.Equals(mCurrentTrackName) ||
                    !artist.Equals(mCurrentArtist)) 
                {
                    //the track has changed
                    trackChanged(currentTrack);
                    // A new track starts far from its end, so the loop goes back to 1-second
                    // polling.
                    fWatchingClosely = false;
                }
                else if (secondsRemaining <= 10)
                {
                    //the track is the same, but 
                    //the track will change after this poll,
                    //so we ramp it up to 10 checks a second                
                    if (!fWatchingClosely)
                        Logger.log("Song nearly over... switching to intrasecond iTunes polling");

                    fWatchingClosely = true;

                    if (fHaveSpot && secondsRemaining <= kFadeOutSeconds)
                    {
                    }

                }
                else if (fWatchingClosely)
                {
                    // Reached when the same track has more than 10 seconds left again, for example
                    // after seeking backwards.
                    Logger.log("Switching back to multisecond iTunes polling");
                    fWatchingClosely = false;
                }
            }
            catch (ITunesCommunicationException)
            {
                //just happens every 5 minutes or so, when itunes update check times out
				
				//And it screws up the encoder's logic, believe it or not
				//so we do nothing

            } 
            catch (InvalidCastException e)
            {
                MajorErrorHandler.happened(
          "trying to talk to iTunes. Most times, this can be resolved by reinstalling or updating iTunes. No really, it works for almost everybody! Please download iTunes from http://www.apple.com/itunes and reinstall it",
          e);
            }
            catch (NullReferenceException e)
            {
                // Logged only, so the next poll simply tries again.
                Logger.log("Null reference during polling: "+e);
            }
            catch (COMException e)
            {
                //file selected isn't valid
                Logger.log("Exception during polling: "+e);
            }
        }

        /// <summary>
        /// Does the same steps as the play branch of trackChanged, without its checks, so
        /// mCurrentDownloadedSpot must not be null.
        /// </summary>
        public void testing_playSpot()
        {
            ITunesAPI.pause();
            Logger.log("end pause "+DateTime.Now.Ticks);
            fHaveSpot = false;
            fPlayingSpot = true;
                
            MainController.instance().showSpot(mCurrentDownloadedSpot);
            mCurrentDownloadedSpot.play();        
        }

        public void testing_simulatePlay()
        {
            Logger.log("starting playback (simulated)");
            fPlayingSpot = true;
        }

        public void testing_simulateEndOfPlaylist()
        {
            fDoneWithPlaylist = true;
        }

        public bool isPlayingSpot()
        {
            return fPlayingSpot;
        }


        public void stopPlaying() 
        {
            // Does nothing when no spot is playing.
            if (fPlayingSpot) 
                mCurrentDownloadedSpot.stopPlaying();
        }


        public void setDoneWithPlaylist(bool inDoneWithPlaylist)
        {
            fDoneWithPlaylist = inDoneWithPlaylist;
        }

        /// <summary>
        /// Order matters: the finished spot is reported first, then fPlayingSpot is cleared, the
        /// player is unpaused, and MainController is told. When on hold it returns before any of
        /// this, so fPlayingSpot stays true.
        /// </summary>
        public void spotDidFinishPlaying(bool inWasStoppedByUser)
        {
            Logger.log("Finished playing.");
            
            if (isOnHold())
                return;

            if (mCurrentDownloadedSpot != null)
            {
            Logger.log("Sending finished playing event");
                // A failed report is only logged, so the music still resumes.
                try {
                    SpotAPI.PlayedSpot(mCurrentDownloadedSpot.getSpotID());
                } catch (Exception ex) {
                    Logger.log("Exception while sending the finished playing event: "+ex);
                }
            }

            fPlayingSpot = false;

            // After the playlist has ended there is nothing to resume, so the player stays
            // stopped.
            if (!fDoneWithPlaylist)
            {
                Logger.log("unpausing iTunes");
                ITunesAPI.Unpause();
            }

            Logger.log("Notifying main controller");
            MainController.instance().donePlaying();
            Logger.log("done");
        }



        /// <summary>
        /// Runs on a new thread, so the caller is not blocked by the network calls in trackChanged.
        /// </summary>
        public void repostCurrentTrack()
        {
			      ThreadStart ts = new ThreadStart(doRepostCurrentTrack);
			      Thread t = new Thread(ts);
			      t.Start();
        }

		    protected void doRepostCurrentTrack() {
            // Clearing this first makes trackChanged skip playing the waiting spot and fetch a
            // fresh one for the current track.
            fHaveSpot = false;
            trackChanged(ITunesAPI.getCurrentTrack());
		    }

        /// <summary>
        /// Either plays the waiting spot (downloaded, and the track is nearly over or the spot is
        /// mandatory) or, for a non-null track, releases the old spot, stores the track, asks for a
        /// new spot and starts its download.
        /// </summary>
        protected void trackChanged(iTunesLib.IITTrack currentTrack)
        {
            if (isOnHold())
                return;

            Logger.log("Oh boy! A new track!");

            if (fHaveSpot)
            {
                //if we already have a spot downloaded, play it right away
            
                if (mCurrentDownloadedSpot.isDownloaded())
                {

                    //if there's a spot downloaded and we're watching close
                    //then it's the proper intraTrack spot, and we don't need to download, no dice
                    if (fWatchingClosely || mCurrentDownloadedSpot.isMandatory())
                    {
                        Logger.log("start pause "+DateTime.Now.Ticks);
                        ITunesAPI.pause();
                        Logger.log("end pause "+DateTime.Now.Ticks);
                        fHaveSpot = false;
                        fPlayingSpot = true;
                    
                        MainController.instance().showSpot(mCurrentDownloadedSpot);
                        mCurrentDownloadedSpot.play();
                    
                        return;
                    }
                }
            }


            //else, we have to go get a spot, and we'll get it on the poll after the download happens

            if (currentTrack != null)
            {
                if (mCurrentDownloadedSpot != null)
                {
                    mCurrentDownloadedSpot.dealloc();
                    mCurrentDownloadedSpot = null;
                }


                fHaveSpot = false;
                setCurrentTrack(currentTrack);
            
                // -1 means no spot. It stays -1 when checkForSpot fails and returns null.
                int spotID = -1;
                NorvaRia.NowPlayingResponse resp = null;
           
                //we need a new spot -- download one
                Logger.log("About to get spot for new track");
                resp = checkForSpot(currentTrack);

                    Logger.log("Now playing response received");

                if (resp != null) {
                    spotID = resp.spot_id;
                }

                // MainController is called even when resp is null, so it can update for a track
                // that has no spot.
                MainController.instance().trackChangedWith(
                   resp,
                   currentTrack);
               
            
                if (spotID != -1)
                {
                    Logger.log("There is a valid spot for this track: "+spotID);
                    mCurrentDownloadedSpot = SpotAPI.downloadSpotForID(spotID, true);
                    // fHaveSpot is only set after the download call returns, so a failed download
                    // (a null spot) leaves it false.
                    fHaveSpot = mCurrentDownloadedSpot != null;
                }
            }
        
        }

        //purpose-built so the test can inject a spot for an arbitrary ID
        public void testing_downloadSpotForID(int inSpotID)
        {
            mCurrentDownloadedSpot = SpotAPI.downloadSpotForID(inSpotID, true);
        }

        public void testing_poll()
        {
            poll();
        }

        public DownloadedSpot testing_getCurrentDownloadedSpot()
        {
            return mCurrentDownloadedSpot;
        }

        public void clearCurrentTrack()
        {
            // A later poll then sees a change for any track whose title or artist is not empty.
            mCurrentTrackName = "";
            mCurrentArtist = "";
        }


        /// <summary>
        /// Stores the same normalized form that poll builds for comparison: null becomes an empty
        /// string, and NUL characters are removed.
        /// </summary>
        protected void setCurrentTrack(iTunesLib.IITTrack inTrack)
        {
            Logger.log("Track changed from "+mCurrentTrackName
              +"/"+mCurrentArtist+" to "+(inTrack==null?"":inTrack.Name)
              +"/"+(inTrack==null?"":inTrack.Artist));

            mCurrentTrackName = inTrack==null?"":inTrack.Name;
            mCurrentArtist = inTrack==null?"":inTrack.Artist;

            if (mCurrentTrackName == null) mCurrentTrackName = "";
            if (mCurrentArtist == null) mCurrentArtist = "";

            mCurrentTrackName = mCurrentTrackName.Replace(((char) 0).ToString(), "");
            mCurrentArtist = mCurrentArtist.Replace(((char) 0).ToString(), "");
        }

        public String getCurrentTrackName() {
            return mCurrentTrackName;
        }

        public String getCurrentArtist() {
            return mCurrentArtist;
        }

        public void deleteCurrentSpot()
        {
            // File.Exists returns false for a null path, so this does nothing while mSpotFileName
            // is unset.
            if (File.Exists(mSpotFileName))
                File.Delete(mSpotFileName);
        }

        /// <summary>
        /// Turns any failure into a report plus null, so trackChanged still goes on to notify
        /// MainController.
        /// </summary>
        private NorvaRia.NowPlayingResponse checkForSpot(iTunesLib.IITTrack myTrack) {

            try {
                return SpotAPI.NowPlaying(myTrack);
            } catch (Exception ex) {
                MajorErrorHandler.happened("attempting to get a spot for the current song", ex);
                Logger.log("Exception while checking for a spot: "+ex);
                return null;
            }

        }

        /// <summary>
        /// Uses string ==, which is an ordinal, case-sensitive comparison. A null inArr throws when
        /// the foreach starts.
        /// </summary>
        public static bool stringInArray(String inVal, String[] inArr) {
            foreach (String item in inArr)
            {
                if (item == inVal)
                    return true;
            }
            return false;
        }

		
		public void Pause() {
			// Tries up to five times and sleeps 100 ms after each COMException. After five
			// failures it returns without error, and exceptions of other types propagate.
			for (int i=0; i<5; i++){
				try {
					ITunesAPI.pause();
				}
				catch (COMException e){
					Logger.log("COM Exception while pausing: "+e.ToString());
					Thread.Sleep(100);
					continue;
				}
				break;
			}
		} // Pause



    }
}
