/*
 * Checks what the main window and the music watcher do as tracks change in the player. That covers
 * showing the song, playing a spot between songs, pausing and resuming the music, skipping, and
 * coping with a missing or broken service. Each test opens the main window on a named playlist and
 * then waits on label text, since the watcher works in the background. plays reads a spot's play
 * count from the service's page, so a test can compare it before and after. The fixture is
 * NonParallelizable because the player, the main form and the watcher are shared.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace norvaria.tests
{
	[TestFixture, NonParallelizable]
	public class PlaybackTests
	{
		[SetUp]
		public void setUp()
		{
			Harness.endSession();
			Harness.freshSettings(Harness.Server);
		}

		private static int plays(StandIn inServer, int inSpot)
		{
			string page = inServer.get("/spot/" + inSpot);
			// The count is the text between "Played " and " times"; for a page holding "Played 12
			// times", start lands just past the space and the substring is "12".
			int start = page.IndexOf("Played ") + 7;
			return int.Parse(page.Substring(start, page.IndexOf(" times") - start));
		}

		private static bool playing()
		{
			return ITunesAPI.getPlayerState() == iTunesLib.ITPlayerState.ITPlayerStatePlaying;
		}

		/// <summary>
		/// The watcher holds the spot for the song now playing, downloaded.
		/// </summary>
		private static bool spotDownloaded()
		{
			// The watcher may not exist yet, so its instance is checked before its current spot is
			// asked for.
			return ITunesWatcher.instance() != null && ITunesWatcher.instance().testing_getCurrentDownloadedSpot() != null
				&& ITunesWatcher.instance().testing_getCurrentDownloadedSpot().isDownloaded();
		}

		[Test]
		public void nowPlayingShowsSongArtistPageAndLinks()
		{
			Harness.openMainWindow("Short");
			Harness.waitFor(() => Harness.text("mCurrentSongLink") == "Morning Light");
			Assert.That(Harness.text("mCurrentArtistLink"), Is.EqualTo("The Lanterns"));
			bool enabled = false;
			Harness.ui(() => enabled = Harness.named<Button>(MainForm.instance(), "mSpotButton").Enabled);
			Assert.That(enabled, Is.True);
			Harness.waitFor(() => Harness.find<AxSHDocVw.AxWebBrowser>(MainForm.instance(), b => true).PageText.Contains("Now playing: Morning Light by The Lanterns"));

			// Spaces in the title and artist are written as "+", so the address opened must match
			// this encoded form exactly.
			string songLink = Harness.Server.Base + "/song?title=Morning+Light&artist=The+Lanterns";
			Harness.expectOpen(songLink);
			Harness.clickLink(MainForm.instance(), "Morning Light");
			Harness.waitForOpen(songLink);
		}

		[Test]
		public void spotPlaysAtTrackChangeAndMusicResumes()
		{
			// The count is read before the window opens, so the single play of the spot shows up
			// as before + 1.
			int before = plays(Harness.Server, 1);
			Harness.openMainWindow("Short");
			Harness.waitFor(() => Harness.text("mCurrentSongLinkLabel") == "Playing Spot:");
			Assert.That(Harness.text("mCurrentSongLink"), Is.EqualTo("Wake up with the Lanterns"));
			Assert.That(Harness.text("mCurrentArtistLinkLabel"), Is.EqualTo("DJ:"));
			Assert.That(Harness.text("mCurrentArtistLink"), Is.EqualTo("DJ Nightowl"));
			// While the spot plays the player is not playing; once the next song shows, the player
			// is playing again.
			Assert.That(playing(), Is.False, "the music waits for the spot");
			Harness.waitFor(() => Harness.text("mCurrentSongLink") == "Paper Boats");
			Assert.That(plays(Harness.Server, 1), Is.EqualTo(before + 1));
			Assert.That(playing(), Is.True);
		}

		[Test]
		public void skipStopsSpotAndOnlyAlwaysPlaySpotSurvivesASkippedSong()
		{
			Harness.openMainWindow("Skip");
			Harness.waitFor(spotDownloaded);
			// nextTrack skips the song while its spot is downloaded. The spot still plays, and
			// "Skip this spot" stops it and lets the next song play.
			ITunesAPI.nextTrack();
			Harness.waitFor(() => Harness.text("mCurrentSongLink") == "Road songs at night");
			Harness.click(MainForm.instance(), "Skip this spot");
			Harness.waitFor(() => Harness.text("mCurrentSongLink") == "Harbour Lights");
			Assert.That(playing(), Is.True);

			Harness.waitFor(spotDownloaded);
			ITunesAPI.nextTrack();
			Harness.waitFor(() => Harness.text("mCurrentSongLink") == "Quiet Road");
			// The 1.5 s pause gives a spot time to start; "Current Song:" still showing means the
			// second skipped song's spot did not play.
			Thread.Sleep(1500);
			Assert.That(Harness.text("mCurrentSongLinkLabel"), Is.EqualTo("Current Song:"));
		}

		[Test]
		public void spotAfterLastSongEndsWithNoSongPlaying()
		{
			Harness.openMainWindow("Short");
			Harness.waitFor(() => Harness.text("mCurrentSongLink") == "Slow River", 40);
			// After the last song its spot plays; then the label falls back to "No Song Playing"
			// and the player is stopped.
			Harness.waitFor(() => Harness.text("mCurrentSongLink") == "Everything by the Lanterns");
			Harness.waitFor(() => Harness.text("mCurrentSongLink") == "No Song Playing");
			Assert.That(playing(), Is.False);
		}

		[Test]
		public void songWithoutSpotKeepsNone()
		{
			Harness.openMainWindow("Short");
			Harness.waitFor(() => Harness.text("mCurrentSongLink") == "Paper Boats", 30);
			// The one-second pause lets the watcher settle on a song that has no spot before the
			// check that it holds none.
			Thread.Sleep(1000);
			Assert.That(ITunesWatcher.instance().testing_getCurrentDownloadedSpot(), Is.Null);
		}

		[Test]
		public void failedSpotDownloadDoesNotStopTheWatcher()
		{
			// The service reads its spot data from a broken-spots folder beside the test assembly;
			// reaching the next song shows that the failed download did not stop the watcher.
			using (StandIn broken = new StandIn("--data \"" + System.IO.Path.Combine(TestContext.CurrentContext.TestDirectory, "broken-spots") + "\""))
			{
				Harness.freshSettings(broken);
				Harness.openMainWindow("Short");
				Harness.waitFor(() => Harness.text("mCurrentSongLink") == "Morning Light");
				Harness.waitFor(() => Harness.text("mCurrentSongLink") == "Paper Boats");
			}
		}

		[Test]
		public void serviceGoneAtTrackChangeStillShowsTheSongAndTheMusicGoesOn()
		{
			StandIn gone = new StandIn();
			Harness.freshSettings(gone);
			Harness.openMainWindow("Skip");
			Harness.waitFor(spotDownloaded);
			// The service is shut down only after the spot is downloaded, so what fails afterwards
			// is the reporting, not the spot itself.
			gone.Dispose();
			// The spot plays though its played report fails; then the next song's report fails.
			ITunesAPI.nextTrack();
			Form alert = Harness.waitForForm("NorvaRia Alert");
			Assert.That(Logger.spew(), Does.Contain("Major error while attempting to get a spot for the current song"));
			Harness.click(alert, "OK");
			Harness.waitFor(() => Harness.text("mCurrentSongLink") == "Harbour Lights");
			Assert.That(playing(), Is.True);
		}

		[Test]
		public void spotAddressWithAQueryIsSavedAsItsFileType()
		{
			// The address ends in a query, yet the saved file must carry the .wav extension;
			// dealloc is called once the checks are done.
			DownloadedSpot spot = new DownloadedSpot(Harness.Server.Base + "/audio/1.wav?from=test", "", "", 1, "", "", 1, "", new string[0]);
			spot.download(true);
			spot.waitDownload();
			Assert.That(spot.isDownloaded(), Is.True);
			Assert.That(Path.GetExtension(spot.getPath()), Is.EqualTo(".wav"));
			spot.dealloc();
		}

		[Test]
		public void spotPlaysThroughThePlayerWhenSet()
		{
			// With playSpotsInITunes set, the spot plays as a player track: the current track's
			// name starts with "spot" and the temporary playlist holds exactly that one track.
			Configuration.setConfig("playSpotsInITunes", true);
			int before = plays(Harness.Server, 1);
			Harness.openMainWindow("Short");
			Harness.waitFor(() => Harness.text("mCurrentSongLinkLabel") == "Playing Spot:");
			Assert.That(ITunesAPI.getCurrentTrack().Name, Does.StartWith("spot"));
			Assert.That(ITunesAPI.getPlaylistNamed(ITunesAPI.kTempPlaylistName).Tracks.Count, Is.EqualTo(1));
			Harness.waitFor(() => Harness.text("mCurrentSongLink") == "Paper Boats");
			Assert.That(ITunesAPI.getCurrentTrack().Name, Is.EqualTo("Paper Boats"));
			Assert.That(plays(Harness.Server, 1), Is.EqualTo(before + 1));
		}
	}
}
