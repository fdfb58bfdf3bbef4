/*
 * Tests the recorder panel: opening it for the song playing, recording and playing back a take,
 * and uploading it for a song or an artist. It also covers the cases where recording is refused or
 * asked about first, plus the settings dialog that picks the recorder's input and the startup
 * mode. Each test gets its own StandIn in setUp and disposes it in tearDown, so one test's uploads
 * are never seen by the next. The panel counts as open when its left edge is at 0, and the helpers
 * press buttons and poll that position. uploadedSpotFor asks the service which spot it now gives a
 * song.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using NUnit.Framework;

namespace norvaria.tests
{
	[TestFixture, NonParallelizable]
	public class RecordTests
	{
		private StandIn mServer;

		[SetUp]
		public void setUp()
		{
			Harness.endSession();
			mServer = new StandIn();
			Harness.freshSettings(mServer);
		}

		[TearDown]
		public void tearDown()
		{
			mServer.Dispose();
		}

		private static void press(string inButton)
		{
			Harness.ui(() => Harness.named<Button>(MainForm.instance(), inButton).PerformClick());
		}

		/// <summary>
		/// Location.X is 0 only while the panel is slid into view; the tests wait for any other
		/// value after Upload or Cancel.
		/// </summary>
		private static bool recordPanelOut()
		{
			bool shown = false;
			Harness.ui(() => shown = MainForm.instance().getRecordControl().Location.X == 0);
			return shown;
		}

		private static void openRecorder(string inPlaylist, string inSong)
		{
			Harness.openMainWindow(inPlaylist);
			Harness.waitFor(() => Harness.text("mCurrentSongLink") == inSong);
			press("mSpotButton");
			Harness.waitFor(recordPanelOut);
		}

		/// <summary>
		/// The sleep is the take length plus 300 ms, so a 2-second take waits 2300 ms and the label
		/// reads "Spot Length: 00:02". The "00:0" prefix only fits takes of 0 to 9 seconds.
		/// </summary>
		private static void recordTake(int inSeconds)
		{
			press("mRecordButton");
			Thread.Sleep(inSeconds * 1000 + 300);
			Assert.That(Harness.text("mTimeElapsedLabel"), Is.EqualTo("Spot Length: 00:0" + inSeconds));
			press("mStopButton");
		}

		private static string uploadedSpotFor(string inSong, string inArtist)
		{
			// A spot_id of -1 means the song has no spot and gives null; otherwise the spot's
			// title is fetched with the current token.
			int id = SpotAPI.NowPlaying(inSong, inArtist, "", "", 40, 0).spot_id;
			return id == -1 ? null : new SpotService().GetSpot(SpotAPI.getToken(), id).spot_info.spot_title;
		}

		[Test]
		public void recordedTakePlaysBackAndUploadsForTheSong()
		{
			openRecorder("Skip", "Night Drive");
			// Opening the recorder stops the player.
			Assert.That(ITunesAPI.getPlayerState(), Is.EqualTo(iTunesLib.ITPlayerState.ITPlayerStateStopped), "the music pauses");
			recordTake(2);
			byte[] take = File.ReadAllBytes(Path.GetTempPath() + "newspot.mp3");
			// The take's size must lie between 176,444 and 264,644 bytes. The factors 2 and 3
			// follow the two seconds asked for, leaving room for the extra 300 ms.
			Assert.That(take.Length, Is.InRange(44 + 2 * 2 * 22050 * 2, 44 + 3 * 2 * 22050 * 2));

			// The end of the playback reaches the buttons through the window thread.
			bool offThread = false;
			Harness.ui(() => Harness.named<Button>(MainForm.instance(), "mPlayButton").EnabledChanged += (s, e) => offThread |= ((Control)s).InvokeRequired);
			press("mPlayButton");
			bool playable = false;
			// The play button is polled until it is enabled again, which marks the end of
			// playback.
			Harness.waitFor(() => { Harness.ui(() => playable = Harness.named<Button>(MainForm.instance(), "mPlayButton").Enabled); return playable; });
			Assert.That(offThread, Is.False);

			Harness.click(MainForm.instance(), "Upload");
			Harness.waitFor(() => !recordPanelOut());
			// A song-scope upload gives the new spot only to the recorded song; a song by a
			// different artist keeps the spot it had.
			Assert.That(uploadedSpotFor("Night Drive", "Copper Hill"), Is.EqualTo("Spot: Night Drive"));
			Assert.That(uploadedSpotFor("Harbour Lights", "The Lanterns"), Is.EqualTo("Everything by the Lanterns"));
			Assert.That(ITunesAPI.getPlayerState(), Is.EqualTo(iTunesLib.ITPlayerState.ITPlayerStatePlaying));
		}

		[Test]
		public void artistScopeUploadCoversEverySongOfTheArtist()
		{
			openRecorder("Skip", "Night Drive");
			// The artist option widens the upload to every song by that artist, so another song of
			// the same artist gets the artist-titled spot.
			Harness.ui(() => Harness.named<RadioButton>(MainForm.instance(), "mArtistRadio").Checked = true);
			recordTake(1);
			Harness.click(MainForm.instance(), "Upload");
			Harness.waitFor(() => !recordPanelOut());
			Assert.That(uploadedSpotFor("Another Song", "Copper Hill"), Is.EqualTo("Spot: Copper Hill"));
		}

		[Test]
		public void cancelClosesRecorderAndMusicResumes()
		{
			openRecorder("Skip", "Night Drive");
			Harness.click(MainForm.instance(), "Cancel");
			Harness.waitFor(() => !recordPanelOut());
			Assert.That(ITunesAPI.getPlayerState(), Is.EqualTo(iTunesLib.ITPlayerState.ITPlayerStatePlaying));
		}

		[Test]
		public void refusedUploadIsReported()
		{
			// The anonymous user's upload is refused by the service. uploadSpot still returns
			// true, an alert is shown, the callback runs after it, and the song keeps its old
			// spot.
			Assert.That(LoginModel.loginAnonymously(), Is.True);
			ITunesAPI.getPlaylistNamed("Skip").PlayFirstTrack();
			Harness.openMainWindow();
			Harness.waitFor(() => Harness.text("mCurrentSongLink") == "Night Drive");
			bool done = false;
			Assert.That(SpotAPI.uploadSpot(() => done = true), Is.True);
			Harness.click(Harness.waitForForm("NorvaRia Alert"), "OK");
			Harness.waitFor(() => done);
			Assert.That(uploadedSpotFor("Night Drive", "Copper Hill"), Is.EqualTo("Road songs at night"));
		}

		[Test]
		public void anonymousUserIsAskedToSignUpInsteadOfRecording()
		{
			Assert.That(LoginModel.loginAnonymously(), Is.True);
			ITunesAPI.getPlaylistNamed("Skip").PlayFirstTrack();
			Harness.openMainWindow();
			Harness.waitFor(() => Harness.text("mCurrentSongLink") == "Night Drive");
			// uiLater is used because the click opens a question that the test thread answers;
			// answering No leaves the recorder closed.
			Harness.uiLater(() => Harness.named<Button>(MainForm.instance(), "mSpotButton").PerformClick());
			Harness.click(Harness.waitForForm("Login required!"), "No");
			// Half a second gives the panel time to slide out if it were going to, before the
			// check that it stayed hidden.
			Thread.Sleep(500);
			Assert.That(recordPanelOut(), Is.False);
		}

		[Test]
		public void trackWithoutArtistAsksFirst()
		{
			Harness.openMainWindow("No Artist");
			Harness.waitFor(() => Harness.text("mCurrentSongLink") == "Untitled Demo");
			Harness.uiLater(() => Harness.named<Button>(MainForm.instance(), "mSpotButton").PerformClick());
			// A track with no artist raises a question before recording, and Cancel leaves the
			// recorder closed.
			Harness.click(Harness.waitForForm("No artist!"), "Cancel");
			Thread.Sleep(500);
			Assert.That(recordPanelOut(), Is.False);
		}

		private static Form openSettings()
		{
			Harness.openMainWindow("Skip");
			Harness.uiLater(() => Harness.click(MainForm.instance(), "Settings..."));
			return Harness.waitForForm("Settings");
		}

		[Test]
		public void settingsListRecorderAndKeepChoicesOnOK()
		{
			Form settings = openSettings();
			ComboBox input = null;
			Harness.ui(() =>
			{
				// The dialog shows the recorder's device and its two inputs with Microphone
				// chosen. The test then picks Line In, turns on player spots and sets the startup
				// mode to index 1.
				Assert.That(Harness.named<ComboBox>(settings, "mDevicePopup").SelectedItem, Is.EqualTo("Stand-in Sound Card"));
				input = Harness.named<ComboBox>(settings, "mInputPopup");
				Assert.That(input.Items, Is.EqualTo(new[] { "Microphone", "Line In" }));
				Assert.That(input.SelectedItem, Is.EqualTo("Microphone"));
				input.SelectedIndex = 1;
				Harness.named<CheckBox>(settings, "mPlaySpotsInITunesCheckbox").Checked = true;
				Harness.named<ComboBox>(settings, "mStartupModePopup").SelectedIndex = 1;
			});
			Harness.click(settings, "OK");
			Harness.waitFor(() => !settings.Visible);
			Configuration.test_reinit();
			Assert.That(Configuration.getString("input"), Is.EqualTo("Line In"));
			Assert.That(Configuration.getBool("playSpotsInITunes", false), Is.True);
			Assert.That(MainForm.instance().getRecordControl().getRecorder().DeviceLineIndex, Is.EqualTo(1));
			using (RegistryKey run = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
			{
				Assert.That(run.GetValue("NorvaRia"), Is.Not.Null);
			}

			// "at Startup" and "Manually" reopen as saved; the last OK, with "Manually" left as it reopened, keeps it.
			foreach (int mode in new[] { 1, 2, 2 })
			{
				Harness.uiLater(() => Harness.click(MainForm.instance(), "Settings..."));
				settings = Harness.waitForForm("Settings");
				Harness.ui(() =>
				{
					ComboBox startup = Harness.named<ComboBox>(settings, "mStartupModePopup");
					// The first reopen shows the saved index 1 and the next two show 2; after the
					// final OK the Run entry is gone and startWithITunes reads "false".
					Assert.That(startup.SelectedIndex, Is.EqualTo(mode));
					startup.SelectedIndex = 2;
				});
				Harness.click(settings, "OK");
				Harness.waitFor(() => !settings.Visible);
			}
			using (RegistryKey run = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
			{
				Assert.That(run.GetValue("NorvaRia"), Is.Null);
			}
			using (RegistryKey norvaria = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\DralaVio\NorvaRia"))
			{
				Assert.That(norvaria.GetValue("startWithITunes"), Is.EqualTo("false"));
			}
		}

		[Test]
		public void settingsCancelDiscardsAndPreferencesLinkOpens()
		{
			Configuration.setConfig("input", "Line In");
			Form settings = openSettings();
			Harness.expectOpen("http://service.example/preferences");
			Harness.clickLink(settings, "Edit listening preferences...");
			Harness.waitForOpen("http://service.example/preferences");
			Harness.ui(() => Harness.named<CheckBox>(settings, "mPlaySpotsInITunesCheckbox").Checked = true);
			Harness.click(settings, "Cancel");
			Harness.waitFor(() => !settings.Visible);
			Configuration.test_reinit();
			Assert.That(Configuration.getBool("playSpotsInITunes", false), Is.False);
			Assert.That(MainForm.instance().getRecordControl().getRecorder().DeviceLineIndex, Is.EqualTo(0), "the recorder keeps its line");
		}
	}
}
