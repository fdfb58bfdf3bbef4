/*
 * Holds one spot's details, downloads its audio to a uniquely named temp file on a worker thread,
 * and plays it either through a native player shared by all spots or inside iTunes, as the
 * playSpotsInITunes setting chooses. download starts doDownload on a thread registered with
 * MainForm; doDownload marks the spot downloaded only once the whole body is on disk, and in
 * iTunes mode, when downloading to temp, adds the file as a track. In local mode play needs that
 * state and starts waitPlay, which polls every 500 ms until the track ends or stopPlaying flags an
 * abort, then tells ITunesWatcher. dealloc stops playback, ends any download and deletes the file
 * and track, and the instance itself is the lock for the abort and download-stopped flags.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Runtime.InteropServices;
using AudioCtl;

namespace norvaria
{
	public class DownloadedSpot
	{
		protected string mURL = "";
		protected string mPage = "";
		protected string mSpotTitle = "";
		protected int mSpotID = -1;
		protected string mSpotLink = "";
		protected string mDJName = "";
		protected int mDJID = -1;
		protected string mDJLink = "";
		protected string mPath = null;
		/// <summary>
		/// Any flag equal to "always_play" (exact, case-sensitive match) makes the spot mandatory;
		/// the other flags are stored but not read in this class.
		/// </summary>
		protected string[] mFlags = new string[0];
		protected bool fIsMandatory = false;
		protected bool fDownloaded = false;
		protected bool fAbortedPlayback = false;
		protected bool fDownloadStopped = false;
		protected bool fToTemp = true;
		
		protected Thread mPlayThread = null;
		protected Thread mDownloadThread = null;
		
		/// <summary>
		/// Static, so every spot shares one player: mute or stopPlaying on any instance acts on
		/// whatever file that player is playing, and waitPlay reads its times.
		/// </summary>
		protected static CAudioPlay sPlayer = new CAudioPlayClass();
		protected iTunesLib.IITTrack mTrack = null;

		public DownloadedSpot(string inURL, string inPage, string inSpotTitle, int inSpotID, String inSpotLink, string inDJName, int inDJID, string inDJLink, string[] inFlags)
		{
			mURL = inURL;
			mPage = inPage;
			mSpotTitle = inSpotTitle;
			mSpotID = inSpotID;
			mSpotLink = inSpotLink;
			mDJName = inDJName;
			mDJID = inDJID;
			mDJLink = inDJLink;
			mFlags = inFlags;
			if (stringInArray("always_play", inFlags))
			{
				fIsMandatory = true;
			}
		}
		
		public string getPath()
		{
			return mPath;
		}
		
		public string getSpotTitle()
		{
			return mSpotTitle;
		}
		
		public string getSpotLink()
		{
			return mSpotLink;
		}
		
		public string getDJName()
		{
			return mDJName;
		}
		
		public string getDJLink()
		{
			return mDJLink;
		}
		
		public int getSpotID()
		{
			return mSpotID;
		}
		
		public string getPage()
		{
			return mPage;
		}
		
		public void testing_simulateStopPlaying()
		{
			ITunesWatcher.instance().spotDidFinishPlaying(true);
		}
		
		public void testing_simulateSpotEnded()
		{
			ITunesWatcher.instance().spotDidFinishPlaying(false);
		}
		
		/// <summary>
		/// Under the lock, stops the shared player and sets fAbortedPlayback; the waitPlay thread
		/// sees the flag within one 500 ms tick and reports an aborted finish. In iTunes mode it
		/// does nothing.
		/// </summary>
		public void stopPlaying()
		{
			Logger.log("DownloadedSpot::stopPlaying()");
			if (Configuration.getBool("playSpotsInITunes", false))
			{
				Logger.log("Ignoring stopPlaying() because spots are played in iTunes");
				return;
			}
			lock (this)
			{
				Logger.log("lock acquired");
				Logger.log("play time: " + sPlayer.GetPlayTime());
				Logger.log("total time: " + sPlayer.GetTotalTime());
				Logger.log("player stopping");
				sPlayer.StopPlay();
				Logger.log("player stopped");
				fAbortedPlayback = true;
			}
		}
		
		protected void waitPlay()
		{
			try
			{
				if (mPath != null)
				{
					Logger.log("initial play time: " + sPlayer.GetPlayTime() + ", initial total time: " + sPlayer.GetTotalTime());
					// Relies on the player's own counters: with a total of 30000 and play time
					// reaching 30000 the loop ends with fAbortedPlayback still false, so the
					// watcher hears a normal finish.
					while (sPlayer.GetPlayTime() < sPlayer.GetTotalTime())
					{
						Thread.Sleep(500);
						lock (this)
						{
							if (fAbortedPlayback)
							{
								Logger.log("playback aborted.");
								break;
							}
						}
					}
					Logger.log("playback stopped. Notifying the watcher (" + fAbortedPlayback + ")");	
					ITunesWatcher.instance().spotDidFinishPlaying(fAbortedPlayback);
				}
			}
			finally
			{
				// Runs even when mPath is null or the player throws, matching the addWorker done
				// in play.
				Logger.log("removing playback worker");
				MainForm.instance().removeWorker(Thread.CurrentThread);
			}
		}
		
		public void mute()
		{
			sPlayer.MasterVolume = 0;
		}
		
		public void play()
		{
			Logger.log("playing spot");
			// Cleared first so a stop left over from an earlier playback can't end this one at its
			// first check.
			fAbortedPlayback = false;
			// In iTunes mode the call blocks the caller until the spot ends and then reports a
			// normal finish; the download flags are not checked on this path.
			if (Configuration.getBool("playSpotsInITunes", false))
			{
				ITunesAPI.playDownloadedSpot();
				ITunesAPI.waitPlay();
				ITunesAPI.resumePlaybackAfterSpot();
				ITunesWatcher.instance().spotDidFinishPlaying(false);
			}
			else
			{
				if (fDownloaded && mPath != null)
				{
					sPlayer.PlayFile(mPath);
					ThreadStart waiter = new ThreadStart(waitPlay);
					mPlayThread = new Thread(waiter);
					// Registered before it starts, so its own removeWorker always comes after.
					MainForm.instance().addWorker(mPlayThread);
					Logger.log("Starting thread");
					mPlayThread.Start();
				}
			}
		}
		
		protected void doDownload()
		{
			Logger.log("Fetching spot: " + mURL);
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(mURL);
			request.KeepAlive = false;
			request.ServicePoint.Expect100Continue = false;
			// Taken from the address's path alone, so a query or a dot in the host name never
			// reaches the file name.
			string extension = Path.GetExtension(new Uri(mURL).AbsolutePath);
			request.Method = "GET";
			Guid fileGuid = Guid.NewGuid();
			// Set before the file exists, so dealloc can find and delete a file left half written.
			// For a URL path ending in /ads/a.mp3 the name is "spot" plus a new GUID plus ".mp3".
			mPath = Path.GetTempPath() + "spot" + fileGuid.ToString() + extension; 
			FileStream fileWriter = File.Create(mPath);
			Stream responseStream = null;
			try
			{
				responseStream = request.GetResponse().GetResponseStream();
				Logger.log("Creating file");
				byte[] recvBuffer = new byte[4096];
				Logger.log("Writing file");
				int count;
				while ((count = responseStream.Read(recvBuffer, 0, recvBuffer.Length)) > 0)
				{
					fileWriter.Write(recvBuffer, 0, count);	
				}
				Logger.log("File written");
				
				// Reached only after Read returns 0, so a download cut off by an exception stays
				// not downloaded.
				fDownloaded = true;
			}
			catch (WebException e)
			{
				Logger.log("Caught exception while trying to download a spot: " + e.ToString());
			}
			catch (IOException e)
			{
				// The connection broke while the body was being read.
				Logger.log("Caught exception while trying to download a spot: " + e.ToString());
			}
			finally
			{
				if (responseStream != null)
				{
					responseStream.Close();
				}
				fileWriter.Close();
				if (MainForm.instance() != null)
				{
					MainForm.instance().removeWorker(Thread.CurrentThread);
				}
				// In finally so it is set on success, on a caught web or I/O error, and when
				// dealloc aborts the thread.
				setDownloadStopped(true);
				if (Configuration.getBool("playSpotsInITunes", false) && fDownloaded && fToTemp)
				{
					mTrack = ITunesAPI.addSpot(this);
				}
				
			}
		}
		
		/// <summary>
		/// Resets both flags before the thread starts, so callers polling isDownloadStopped see
		/// false from the moment this returns.
		/// </summary>
		public void download(bool inToTemp)
		{
			Logger.log("download(" + inToTemp + ")");
			fToTemp = inToTemp;
			setDownloadStopped(false);
			fDownloaded = false;
			ThreadStart work = new ThreadStart(this.doDownload);
			mDownloadThread = new Thread(work);
			// Registered before it starts, so a download that fails at once is still removed.
			if (MainForm.instance() != null)
			{
				MainForm.instance().addWorker(mDownloadThread);
			}
			mDownloadThread.Start();
		}
		
		public void waitDownload()
		{
			mDownloadThread.Join();
		}
		
		
		public bool isDownloaded()
		{
			return fDownloaded;
		}
		
		public bool isDownloadStopped()
		{
			bool result;
			lock (this)
			{
				result = fDownloadStopped;
			}
			return result;
		}
		
		public void setDownloadStopped(bool inDownloadStopped)
		{
			lock (this)
			{
				fDownloadStopped = inDownloadStopped;
			}
		}
		
		public bool isMandatory()
		{
			return fIsMandatory;
		}
		
		private static bool stringInArray(string inStr, string[] inArr)
		{
			foreach (string s in inArr)
			{
				if (s.Equals(inStr))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Playback is stopped and a live download is aborted, joined and given another second
		/// before the file is deleted, so no thread still has it open. Any exception is logged and
		/// ends the cleanup, skipping the later steps.
		/// </summary>
		public void dealloc()
		{
			Logger.log("Deallocating a DownloadedSpot");
			try
			{
				stopPlaying();
				if (!isDownloadStopped() && mDownloadThread != null && mDownloadThread.IsAlive)
				{
					Logger.log("Aborting an in-progress download");
					try
					{
						mDownloadThread.Abort();
						mDownloadThread.Join();
						Thread.Sleep(1000);
					}
					catch (Exception e)
					{
						Logger.log("Warning: Caught exception while aborting a download: " + e.ToString());
					}
				}			
				FileInfo info = new FileInfo(mPath);
				if (info.Exists)
				{
					info.Delete();
				}
				
				if (Configuration.getBool("playSpotsInITunes", false) && fDownloaded && mTrack != null)
				{
					ITunesAPI.deleteSpot(mTrack);
				}
			}
			catch (Exception e)
			{
				Logger.log("Couldn't delete a finished spot: " + e.ToString());
			}
		}
	}
}
