// Stand-in for the iTunes COM library (a host program that is not rebuilt here): a plain
// in-memory player with only the members the program calls. Its library is read from a
// tab-separated file (playlist, name, artist, album, genre, seconds) named by the environment
// variable ITUNES_LIBRARY, else library.tsv beside this assembly. It starts playing the library
// from its first track; the position follows the clock and the next track starts when one ends.
// There is one player per process, whichever iTunesAppClass is used.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace iTunesLib
{
	public enum ITPlayerState
	{
		ITPlayerStateStopped,
		ITPlayerStatePlaying
	}

	public enum ITPlayButtonState
	{
		ITPlayButtonStatePlayDisabled,
		ITPlayButtonStatePlayEnabled,
		ITPlayButtonStatePauseEnabled
	}

	public interface IiTunes
	{
		IITTrack CurrentTrack { get; }
		ITPlayerState PlayerState { get; }
		int PlayerPosition { get; }
		int SoundVolume { get; }
		string Version { get; }
		IITSource LibrarySource { get; }
		IITLibraryPlaylist LibraryPlaylist { get; }
		void Play();
		void Pause();
		void Stop();
		void NextTrack();
		void Quit();
		IITPlaylist CreatePlaylist(string playlistName);
		void GetPlayerButtonsState(out bool previousEnabled, out ITPlayButtonState playPauseStopState, out bool nextEnabled);
	}

	public interface iTunesApp : IiTunes
	{
	}

	public class iTunesAppClass : iTunesApp
	{
		internal static object sLock = new object();
		private static IITLibraryPlaylist sLibrary;
		private static List<IITPlaylist> sPlaylists;
		private static IITPlaylist sQueue;
		private static int sIndex;
		private static bool fPlaying;
		/// <summary>
		/// While playing, the moment the current track would have started to be where it is now.
		/// </summary>
		private static DateTime sTrackStart;
		private static double sPausedAt;

		public iTunesAppClass()
		{
			lock (sLock)
			{
				if (sLibrary == null)
				{
					load();
					sQueue = sLibrary;
					start(0, 0);
				}
			}
		}

		private static void load()
		{
			string path = Environment.GetEnvironmentVariable("ITUNES_LIBRARY");
			if (string.IsNullOrEmpty(path))
			{
				path = Path.Combine(Path.GetDirectoryName(typeof(iTunesAppClass).Assembly.Location), "library.tsv");
			}
			sLibrary = new IITLibraryPlaylist("Library");
			sPlaylists = new List<IITPlaylist>();
			sPlaylists.Add(sLibrary);
			foreach (string line in File.ReadAllLines(path))
			{
				string[] f = line.Split('\t');
				if (f.Length < 6 || line.StartsWith("#"))
				{
					continue;
				}
				IITPlaylist list = sPlaylists.Find(p => p.Name == f[0]);
				if (list == null)
				{
					list = new IITUserPlaylist(f[0]);
					sPlaylists.Add(list);
				}
				IITTrack track = sLibrary.mTracks.Find(t => t.Name == f[1] && t.Artist == f[2]);
				if (track == null)
				{
					track = new IITTrack(sLibrary, f[1], f[2], f[3], f[4], int.Parse(f[5]));
					sLibrary.mTracks.Add(track);
				}
				list.mTracks.Add(track.copyFor(list));
			}
		}

		private static void start(int inIndex, double inPosition)
		{
			sIndex = inIndex;
			fPlaying = sQueue != null && inIndex < sQueue.mTracks.Count;
			if (!fPlaying)
			{
				sQueue = null;
			}
			sPausedAt = inPosition;
			sTrackStart = DateTime.Now.AddSeconds(-inPosition);
		}

		/// <summary>
		/// Lets the clock move the player on: every track that has ended gives way to the next.
		/// </summary>
		private static void update()
		{
			while (fPlaying && (DateTime.Now - sTrackStart).TotalSeconds >= sQueue.mTracks[sIndex].Duration)
			{
				DateTime next = sTrackStart.AddSeconds(sQueue.mTracks[sIndex].Duration);
				start(sIndex + 1, 0);
				sTrackStart = next;
			}
		}

		internal static void play(IITPlaylist inList, int inIndex)
		{
			lock (sLock)
			{
				sQueue = inList;
				start(inIndex, 0);
			}
		}

		internal static void remove(IITTrack inTrack)
		{
			lock (sLock)
			{
				update();
				IITTrack current = currentTrack();
				foreach (IITPlaylist p in sPlaylists)
				{
					if (inTrack.mOwner == sLibrary || inTrack.mOwner == p)
					{
						p.mTracks.RemoveAll(t => t == inTrack || (inTrack.mOwner == sLibrary && t.mSource == inTrack));
					}
				}
				if (current != null && sQueue.mTracks.IndexOf(current) != sIndex)
				{
					int index = sQueue.mTracks.IndexOf(current);
					if (index < 0)
					{
						start(sIndex, 0);
					}
					else
					{
						sIndex = index;
					}
				}
			}
		}

		internal static void removePlaylist(IITPlaylist inList)
		{
			lock (sLock)
			{
				sPlaylists.Remove(inList);
				if (sQueue == inList)
				{
					sQueue = null;
					fPlaying = false;
				}
			}
		}

		private static IITTrack currentTrack()
		{
			return (sQueue == null || sIndex >= sQueue.mTracks.Count) ? null : sQueue.mTracks[sIndex];
		}

		public IITTrack CurrentTrack
		{
			get { lock (sLock) { update(); return currentTrack(); } }
		}

		public ITPlayerState PlayerState
		{
			get { lock (sLock) { update(); return fPlaying ? ITPlayerState.ITPlayerStatePlaying : ITPlayerState.ITPlayerStateStopped; } }
		}

		public int PlayerPosition
		{
			get { lock (sLock) { update(); return (int)(fPlaying ? (DateTime.Now - sTrackStart).TotalSeconds : sPausedAt); } }
		}

		public int SoundVolume
		{
			get { return 100; }
		}

		public string Version
		{
			get { return "stand-in 1.0"; }
		}

		public IITSource LibrarySource
		{
			get { return new IITSource(); }
		}

		public IITLibraryPlaylist LibraryPlaylist
		{
			get { return sLibrary; }
		}

		/// <summary>
		/// Resumes a paused track where it was; after a stop at the end, starts the library again.
		/// </summary>
		public void Play()
		{
			lock (sLock)
			{
				update();
				if (!fPlaying)
				{
					if (currentTrack() == null)
					{
						sQueue = sLibrary;
						start(0, 0);
					}
					else
					{
						start(sIndex, sPausedAt);
					}
				}
			}
		}

		/// <summary>
		/// As the real player does, a paused player reports itself stopped.
		/// </summary>
		public void Pause()
		{
			lock (sLock)
			{
				update();
				if (fPlaying)
				{
					sPausedAt = (DateTime.Now - sTrackStart).TotalSeconds;
					fPlaying = false;
				}
			}
		}

		public void Stop()
		{
			lock (sLock)
			{
				update();
				fPlaying = false;
				sPausedAt = 0;
			}
		}

		public void NextTrack()
		{
			lock (sLock)
			{
				update();
				if (currentTrack() != null)
				{
					bool playing = fPlaying;
					start(sIndex + 1, 0);
					fPlaying = fPlaying && playing;
				}
			}
		}

		public void Quit()
		{
		}

		public IITPlaylist CreatePlaylist(string playlistName)
		{
			IITPlaylist list = new IITUserPlaylist(playlistName);
			lock (sLock)
			{
				sPlaylists.Add(list);
			}
			return list;
		}

		public void GetPlayerButtonsState(out bool previousEnabled, out ITPlayButtonState playPauseStopState, out bool nextEnabled)
		{
			lock (sLock)
			{
				update();
				previousEnabled = currentTrack() != null;
				playPauseStopState = fPlaying ? ITPlayButtonState.ITPlayButtonStatePauseEnabled : ITPlayButtonState.ITPlayButtonStatePlayEnabled;
				nextEnabled = fPlaying;
			}
		}

		internal static List<IITPlaylist> playlists()
		{
			lock (sLock)
			{
				return new List<IITPlaylist>(sPlaylists);
			}
		}
	}

	public class IITSource
	{
		public IITPlaylistCollection Playlists
		{
			get { return new IITPlaylistCollection(iTunesAppClass.playlists()); }
		}
	}

	public class IITPlaylistCollection : IEnumerable
	{
		private List<IITPlaylist> mLists;

		internal IITPlaylistCollection(List<IITPlaylist> inLists)
		{
			mLists = inLists;
		}

		public IEnumerator GetEnumerator()
		{
			return mLists.GetEnumerator();
		}
	}

	public class IITTrackCollection : IEnumerable
	{
		private List<IITTrack> mTracks;

		internal IITTrackCollection(List<IITTrack> inTracks)
		{
			mTracks = inTracks;
		}

		public int Count
		{
			get { return mTracks.Count; }
		}

		/// <summary>
		/// One-based, as in the real player.
		/// </summary>
		public IITTrack this[int index]
		{
			get { return mTracks[index - 1]; }
		}

		public IEnumerator GetEnumerator()
		{
			return mTracks.GetEnumerator();
		}
	}

	public class IITPlaylist
	{
		internal List<IITTrack> mTracks = new List<IITTrack>();

		internal IITPlaylist(string inName)
		{
			Name = inName;
		}

		public string Name { get; private set; }

		public IITTrackCollection Tracks
		{
			get { lock (iTunesAppClass.sLock) { return new IITTrackCollection(new List<IITTrack>(mTracks)); } }
		}

		public void Delete()
		{
			iTunesAppClass.removePlaylist(this);
		}

		public void PlayFirstTrack()
		{
			iTunesAppClass.play(this, 0);
		}

		/// <summary>
		/// Adds a track for a WAV file to the library, and to this playlist when it is not the
		/// library; its length comes from the file's header.
		/// </summary>
		public IITOperationStatus AddFile(string filePath)
		{
			byte[] file = File.ReadAllBytes(filePath);
			int pos = 12;
			while (pos + 8 <= file.Length && System.Text.Encoding.ASCII.GetString(file, pos, 4) != "data")
			{
				pos += 8 + BitConverter.ToInt32(file, pos + 4);
			}
			int seconds = (int)Math.Ceiling((double)BitConverter.ToInt32(file, pos + 4) / BitConverter.ToInt32(file, 28));
			IITLibraryPlaylist library = new iTunesAppClass().LibraryPlaylist;
			IITTrack track = new IITTrack(library, Path.GetFileNameWithoutExtension(filePath), "", "", "", seconds);
			lock (iTunesAppClass.sLock)
			{
				library.mTracks.Add(track);
				if (this != library)
				{
					track = track.copyFor(this);
					mTracks.Add(track);
				}
			}
			return new IITOperationStatus(track);
		}
	}

	public class IITUserPlaylist : IITPlaylist
	{
		internal IITUserPlaylist(string inName) : base(inName)
		{
		}

		public void AddTrack(ref object iTrackToAdd)
		{
			lock (iTunesAppClass.sLock)
			{
				mTracks.Add(((IITTrack)iTrackToAdd).copyFor(this));
			}
		}
	}

	public class IITLibraryPlaylist : IITPlaylist
	{
		internal IITLibraryPlaylist(string inName) : base(inName)
		{
		}
	}

	public class IITOperationStatus
	{
		private IITTrack mTrack;

		internal IITOperationStatus(IITTrack inTrack)
		{
			mTrack = inTrack;
		}

		public bool InProgress
		{
			get { return false; }
		}

		public IITTrackCollection Tracks
		{
			get { return new IITTrackCollection(new List<IITTrack> { mTrack }); }
		}
	}

	public class IITTrack
	{
		internal IITPlaylist mOwner;
		/// <summary>
		/// The library track this one is a copy of in a playlist; null for library tracks.
		/// </summary>
		internal IITTrack mSource;

		internal IITTrack(IITPlaylist inOwner, string inName, string inArtist, string inAlbum, string inGenre, int inDuration)
		{
			mOwner = inOwner;
			Name = inName;
			Artist = inArtist;
			Album = inAlbum;
			Genre = inGenre;
			Duration = inDuration;
		}

		internal IITTrack copyFor(IITPlaylist inOwner)
		{
			IITTrack copy = new IITTrack(inOwner, Name, Artist, Album, Genre, Duration);
			copy.mSource = mSource == null ? this : mSource;
			return copy;
		}

		public string Name { get; private set; }
		public string Artist { get; private set; }
		public string Album { get; private set; }
		public string Genre { get; private set; }
		public int Duration { get; private set; }
		public int Rating { get; private set; }

		public void Play()
		{
			iTunesAppClass.play(mOwner, mOwner.mTracks.IndexOf(this));
		}

		public void Delete()
		{
			iTunesAppClass.remove(this);
		}
	}
}
