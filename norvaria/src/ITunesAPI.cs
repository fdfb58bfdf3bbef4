/*
 * Static wrapper around the iTunes COM application: one lazily created connection kept in sTunes,
 * retrying versions of the player queries and commands, and the temporary playlist through which
 * DownloadedSpot plays spots inside iTunes. Many wrappers try twice and on an exception call
 * reconnectITunes; when it can't reconnect they throw ITunesCommunicationException. Spot playback
 * runs as addSpot, then playDownloadedSpot, waitPlay and resumePlaybackAfterSpot, passing
 * norvariaList, savedTrack, nextSpot and spotPlaying between them through static fields. Reads of
 * the current track, player state and position stamp lastSuccessfulEventTime, which
 * reconnectITunes uses to decide whether to act.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using iTunesLib;

namespace norvaria
{
	public class ITunesCommunicationException : Exception
	{
		public ITunesCommunicationException()
		{
		}
	}
	
	public class ITunesAPI
	{
		protected static iTunesApp sTunes = null;
		/// <summary>
		/// Used only by Unpause; the other retrying wrappers try twice.
		/// </summary>
		protected static int kMaxITunesAttempts = 5;
		
		/// <summary>
		/// The temp playlist, the track a spot interrupted, and the spot track just added; addSpot
		/// sets them and the playback methods read them, with no locking.
		/// </summary>
		private static IITUserPlaylist norvariaList = null;
		private static IITTrack savedTrack = null;
		private static IITTrack nextSpot = null;
		public static string kTempPlaylistName = "NorvaRia Spots";
		public static int kMaxWaitSeconds = 10;
		private static bool spotPlaying = false;
		
		private static DateTime lastSuccessfulEventTime = DateTime.Now;
		
		/// <summary>
		/// Returns the cached object when present; otherwise creates it, trying twice, and throws
		/// SpotException if both tries fail. It never starts the process itself.
		/// </summary>
		public static iTunesApp getTunes()
		{
			if (sTunes != null)
			{
				return sTunes;
			}
			
			for (int whichAttempt = 0; whichAttempt < 2; whichAttempt++)
			{
				try
				{
					Logger.log("Loading iTunes lib: " + whichAttempt);
					// This command may take a minute.  So be it.
					sTunes = new iTunesAppClass();
					return sTunes;
				}
				catch (COMException e)
				{
					Logger.log(e.ToString());
					continue;
				}
				catch (Exception e)
				{
					Logger.log(e.ToString());
					continue;
				}
			}
			throw new SpotException("NorvaRia was unable to communicate with iTunes. Please make sure that iTunes is installed and that there are no open alerts or dialogs in iTunes. Re-installing or upgrading iTunes may make this problem go away. (1)");
		}
		
		/// <summary>
		/// Polls once a second for up to kMaxWaitSeconds and returns as soon as the process shows
		/// up; timing out is only logged.
		/// </summary>
		public static void launchITunes()
		{
			Logger.log("launching iTunes");
			
			Process.Start("itunes.exe");
			
			for (int sec = 0; sec < kMaxWaitSeconds; sec++)
			{
				Thread.Sleep(1000);
				if (iTunesIsRunning())
				{
					return;
				}
			}
			
			Logger.log("gave up launching iTunes after 10 seconds");
		}
		
		public static void quit()
		{
			if (sTunes != null)
			{
				try
				{
					sTunes.Quit();
					sTunes = null;
				}
				catch (Exception e)
				{
					Logger.log("Exception while quitting iTunes: already closed?");
					Logger.log(e.ToString());
				}
			}
		}
		
		/// <summary>
		/// With inFailureIsOkay a failed read returns null at once, without reconnecting. Otherwise
		/// a failure reconnects and retries once; a second failure throws even after a good
		/// reconnect.
		/// </summary>
		public static IITTrack getCurrentTrack(bool inFailureIsOkay)
		{
			for (int whichAttempt = 0; whichAttempt < 2; whichAttempt++)
			{
				try
				{
					IITTrack result = getTunes().CurrentTrack;
					lastSuccessfulEventTime = DateTime.Now;
					return result;
				}
				catch (Exception)
				{
					if (inFailureIsOkay)
					{
						return null;
					}
					else if (!reconnectITunes(inFailureIsOkay))
					{
						throw new ITunesCommunicationException();
					}
					else
					{
						continue;
					}
				}
			}
			throw new ITunesCommunicationException();
		}
		
		public static IITTrack getCurrentTrack()
		{
			return getCurrentTrack(false);
		}
		
		/// <summary>
		/// Same pattern as getCurrentTrack, but a tolerated failure reads as Stopped, which is what
		/// ends ITunesAPI.waitPlay.
		/// </summary>
		public static ITPlayerState getPlayerState(bool inFailureIsOkay)
		{
			for (int whichAttempt = 0; whichAttempt < 2; whichAttempt++)
			{
				try
				{
					ITPlayerState result = getTunes().PlayerState;
					lastSuccessfulEventTime = DateTime.Now;
					return result;
				}
				catch (Exception)
				{
					if (inFailureIsOkay)
					{
						return ITPlayerState.ITPlayerStateStopped;
					}
					else if (!reconnectITunes(inFailureIsOkay))
					{
						throw new ITunesCommunicationException();
					}
					else
					{
						continue;
					}
				}
			}
			throw new ITunesCommunicationException();
		}
		
		public static void nextTrack()
		{
			for (int whichAttempt = 0; whichAttempt < 2; whichAttempt++)
			{
				try
				{
					getTunes().NextTrack();
					return;
				}
				catch (Exception)
				{
					if (!reconnectITunes(false))
					{
						throw new ITunesCommunicationException();
					}
					else
					{
						continue;
					}
				}
			}
			throw new ITunesCommunicationException();
		}
		
		public static ITPlayerState getPlayerState()
		{
			return getPlayerState(false);
		}
		
		/// <summary>
		/// Here the flag is not an early return: it goes to reconnectITunes, which with true
		/// declines to reconnect when the last success was under 10 s ago, so a failure 3 s after a
		/// good read throws at once.
		/// </summary>
		public static int getPlayerPosition(bool inFailureIsOkay)
		{
			for (int whichAttempt = 0; whichAttempt < 2; whichAttempt++)
			{
				try
				{
					int result = getTunes().PlayerPosition;
					lastSuccessfulEventTime = DateTime.Now;
					return result;
				}
				catch (Exception)
				{
					if (!reconnectITunes(inFailureIsOkay))
					{
						throw new ITunesCommunicationException();
					}
					else
					{
						continue;
					}
				}
			}
			throw new ITunesCommunicationException();
		}
		
		public static int getPlayerPosition()
		{
			return getPlayerPosition(false);
		}
		
		public static  int getVolume()
		{
			for (int whichAttempt = 0; whichAttempt < 2; whichAttempt++)
			{
				try
				{
					return getTunes().SoundVolume;
				}
				catch (Exception)
				{
					if (!reconnectITunes(false))
					{
						throw new ITunesCommunicationException();
					}
					else
					{
						continue;
					}
				}
			}
			throw new ITunesCommunicationException();
		}
		
		/// <summary>
		/// Never connects; reports errors and the unconnected case as bracketed text instead of
		/// throwing.
		/// </summary>
		public static string getVersion()
		{
			if (sTunes != null)
			{
				try
				{
					return sTunes.Version;
				}
				catch (Exception e)
				{
					return "[" + e.ToString() + "]";
				}
			}
			else
			{
				return "[not initialized]";
			}
		}
		
		public static IITPlaylistCollection getPlaylists()
		{
			for (int whichAttempt = 0; whichAttempt < 2; whichAttempt++)
			{
				try
				{
					return getTunes().LibrarySource.Playlists;
				}
				catch (Exception)
				{
					if (!reconnectITunes(false))
					{
						throw new ITunesCommunicationException();
					}
					else
					{
						continue;
					}
				}
			}
			throw new ITunesCommunicationException();
	  }
		
		public static bool iTunesIsRunning()
		{
			Process[] runningProcesses = Process.GetProcessesByName("itunes");
			return (runningProcesses.Length > 0);
		}
		
		public static void pause()
		{
			for (int whichAttempt = 0; whichAttempt < 2; whichAttempt++)
			{
				try
				{
					getTunes().Pause();
					return;
				}
				catch (Exception)
				{
					if (!reconnectITunes(false))
					{
						throw new ITunesCommunicationException();
					}
					else
					{
						continue;
					}
				}
			}
			throw new ITunesCommunicationException();
		}
		
		/// <summary>
		/// Returns the first exact name match or null; getPlaylists makes its own two tries inside
		/// each try here.
		/// </summary>
		public static IITPlaylist getPlaylistNamed(string inName)
		{
			for (int whichAttempt = 0; whichAttempt < 2; whichAttempt++)
			{
				try
				{
					IITPlaylistCollection playlists = getPlaylists();
					foreach (IITPlaylist pl in playlists)
					{
						if (pl.Name.Equals(inName))
						{
							return pl;
						}
					}
					return null;
				}
				catch (Exception)
				{
					if (!reconnectITunes(false))
					{
						throw new ITunesCommunicationException();
					}
					else
					{
						continue;
					}
				}
			}
			throw new ITunesCommunicationException();
		}
		
		/// <summary>
		/// Unlike its neighbours this never throws: a failed reconnect is logged and ends the
		/// attempt.
		/// </summary>
		public static void deletePlaylist(IITPlaylist inList)
		{
			for (int whichAttempt = 0; whichAttempt < 2; whichAttempt++)
			{
				try
				{
					inList.Delete();
					break;
				}
				catch (Exception)
				{
					if (!reconnectITunes(false))
					{
						Logger.log("ERROR while trying to delete a playlist. Continuing anyway...");
						break;
					}
					else
					{
						continue;
					}
				}
			}
		}
		
		public static void clearPlaylist(IITPlaylist inList)
		{
			// After a successful reconnect the loop goes round without continue; tracks deleted
			// before the failure stay deleted and the retry walks what is left.
			for (int whichAttempt = 0; whichAttempt < 2; whichAttempt++)
			{
				try
				{
					foreach (IITTrack track in inList.Tracks)
					{
						track.Delete();
					}
					return;
				}
			  catch (Exception)
				{
					if (!reconnectITunes(false))
					{
						throw new ITunesCommunicationException();
					}
				}
			}
			throw new ITunesCommunicationException();
		}
		
		public static IITPlaylist addPlaylistNamed(string inName)
		{
			for (int whichAttempt = 0; whichAttempt < 2; whichAttempt++)
			{
				try
				{
					return getTunes().CreatePlaylist(inName);
				}
				catch (Exception)
				{
					if (!reconnectITunes(false))
					{
						throw new ITunesCommunicationException();
					}
					else
					{
						continue;
					}
				}
			}
			throw new ITunesCommunicationException();
		}
		
		public static void play()
		{
			for (int whichAttempt = 0; whichAttempt < 2; whichAttempt++)
			{
				try
				{
					getTunes().Play();
					return;
				}
				catch (Exception)
				{
					if (!reconnectITunes(false))
					{
						throw new ITunesCommunicationException();
					}
					else
					{
						continue;
					}
				}
			}
			throw new ITunesCommunicationException();
		}
		
		/// <summary>
		/// Finds the temp playlist once and caches it, deleting any tracks left in it, or creates
		/// it if none exists. Returns the new track, or null when both tries fail or the add never
		/// finishes.
		/// </summary>
		public static IITTrack addSpot(DownloadedSpot inSpot)
		{
			for (int whichAttempt = 0; whichAttempt < 2; whichAttempt++)
			{
				try
				{
					if (norvariaList == null)
					{
						IITPlaylistCollection playlists = getPlaylists();
						foreach (IITPlaylist pl in playlists)
						{
							if (pl.Name.Equals(kTempPlaylistName))
							{
								norvariaList = (IITUserPlaylist)pl;
								foreach (IITTrack tr in norvariaList.Tracks)
								{	
									try
									{
										tr.Delete();
									}
									catch (Exception e)
									{
										Logger.log("WARNING: Couldn't delete an old spot: " + e.ToString());
									}
								}
							}
						}
					}
					if (norvariaList == null)
					{
						Logger.log("Creating new NorvaRia playlist");
						norvariaList = (IITUserPlaylist)addPlaylistNamed(kTempPlaylistName);
					}
					
					// Captured before the add so resumePlaybackAfterSpot can go back to what was
					// playing.
					savedTrack = getTunes().CurrentTrack;
					IITOperationStatus addOp = getTunes().LibraryPlaylist.AddFile(inSpot.getPath());
					int x;
					// Waits while the add is in progress, up to 11 one-second sleeps since x runs
					// 0 to 10. If it is still running the attempt falls through and the next try
					// adds the file again.
					for (x = 0; addOp.InProgress && x <= kMaxWaitSeconds; ++x)
					{
						System.Threading.Thread.Sleep(1000);
					}
					if (addOp.InProgress)
					{
						nextSpot = null;
					}
					else
					{
						// This might not be a reliable way.Hmm.
						nextSpot = addOp.Tracks[1];
						
						// AddTrack takes an object by reference, hence the copy.
						object tracktoadd = nextSpot;
						norvariaList.AddTrack(ref tracktoadd);
						return nextSpot;
					}
				}
				catch (COMException e)
				{
					// Dropping the cache makes the next try rescan the playlists.
					norvariaList = null;
					Logger.log("Exception while adding spot: " + e.ToString());
					if (!reconnectITunes(false))
					{
						throw new ITunesCommunicationException();
					}
				}
				catch (NullReferenceException e)
				{
					Logger.log("Exception while adding spot: " + e.ToString());
					continue;
				}
			}
			return null;
	  }
		
		public static IITUserPlaylist testing_getTempPlaylist()
		{
			return norvariaList;
		}
		
		/// <summary>
		/// Does nothing unless addSpot produced both the playlist and a track. spotPlaying is set
		/// one second after PlayFirstTrack, so waitPlay's first poll comes no sooner than that.
		/// </summary>
		public static void playDownloadedSpot() 
		{
			try
			{
				if (norvariaList != null && nextSpot != null)
				{
					norvariaList.PlayFirstTrack();
					Thread.Sleep(1000);
					spotPlaying = true;
				}
			}
			catch (Exception e)
			{
				Logger.log(e.ToString());
				Logger.log("Assuming that the playlist is gone. Continuing.");
				spotPlaying = false;
			}
		}
		
		public static void waitPlay()
		{
			// Polls without sleeping, and returns at once if no spot was started. A failed state
			// read counts as Stopped and ends the wait.
			while (spotPlaying)
			{
				ITPlayerState state = getPlayerState(true);
				if (state == ITPlayerState.ITPlayerStateStopped)
				{
					spotPlaying = false;
				}
			}
		}
		
		public static void resumePlaybackAfterSpot()
		{
			if (savedTrack != null)
			{
				// The current spot must have finished?
				// We can't know that.  By definition it can't have finished yet,
				// since we're resuming.  So what's the polite thing to do?
				// And why the hell didn't we run into that design problem sooner?
				// Does it tell us that spot rotation was a poor design decision?
				// Is it too late to ask those questions?
				
				savedTrack.Play();
				// Skipping past the saved track means the interrupted track is not restarted; if
				// the player is then not playing, the watcher is told the playlist is done and
				// iTunes is stopped.
				getTunes().NextTrack();
				bool fStopping, fPlaying;
				ITPlayButtonState playButtonState;
				getTunes().GetPlayerButtonsState(out fStopping, out playButtonState, out fPlaying);
				if (!fPlaying)
				{
					ITunesWatcher.instance().setDoneWithPlaylist(true);
					getTunes().Stop();
				}

			}
		}
		
		/// <summary>
		/// Null is ignored and only COM errors are swallowed.
		/// </summary>
		public static void deleteSpot(IITTrack inTrack)
		{
			if (inTrack != null)
			{
				try
				{
					// There's some bug here that I haven't the faintest clue about.
					// Sometimes this works, but sometimes it doesn't...
					inTrack.Delete();
				}
				catch (COMException e)
				{
					Logger.log(e.ToString());
					Logger.log("Assuming that the spot was deleted. Continuing...");
				}
			}
		}
		
		/// <summary>
		/// With false this always tries; with true only once 10 s have passed since the last
		/// successful read, so 4 s after one it returns false at once. A COM failure while creating
		/// the new object also gives false.
		/// </summary>
		private static bool reconnectITunes(bool inFailureIsOkay)
		{
			Logger.logJudiciously("COM Exception while polling iTunes...");
			
			if (lastSuccessfulEventTime.AddSeconds(10) < DateTime.Now || !inFailureIsOkay)
			{
				Logger.logJudiciously("Golly, it's been a while since we've heard from iTunes. Let's attempt to reestablish the connection.");
				
				try
				{
					if (iTunesIsRunning())
					{
						Logger.log("iTunes is running");
						
						// Replaces sTunes with a new COM object only when the process exists; if
						// none runs this returns false with no launch.
						iTunesApp iTunes = new iTunesAppClass();
							
						if (iTunes != null)
						{
							Logger.log("iTunes connection successfully reestablished");
							sTunes = iTunes;
						}
					}
					else
					{
						Logger.log("iTunes is not running");
						return false;
					}
				}
				catch (COMException e)
				{
					Logger.log("Tried to restart the iTunes connection but failed: " + e.ToString());
					return false;
				}
				Logger.log("Connection successfully reestablished");
				return true;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Up to five tries 100 ms apart, each running play's own two tries; giving up is only
		/// logged.
		/// </summary>
		public static void Unpause()
		{
			for (int whichAttempt = 0; whichAttempt < kMaxITunesAttempts; whichAttempt++)
			{
				try
				{
					play();
					return;
				}
				catch (Exception e)
				{
					Logger.log("COM Exception while playing: " + e.ToString());
					System.Threading.Thread.Sleep(100);
					continue;
				}
			}
			Logger.log("WARNING: Unable to unpause. Perhaps iTunes is no longer running?");
		}
	}
}
