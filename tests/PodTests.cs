/*
 * Tests the pod view, which builds a copy of a playlist with each song followed by its spot, named
 * after the original with a suffix. setUp opens the main window, waits for the watcher, switches
 * to the pod view and keeps its PodControl in mPod for the helpers. spot selects a playlist and
 * presses the create button once it is enabled. status reads the progress label, and tracks lists
 * a playlist with every spot shown as "spot". The tests wait on the status text to know when the
 * background work has finished.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using iTunesLib;
using NUnit.Framework;

namespace norvaria.tests
{
	[TestFixture, NonParallelizable]
	public class PodTests
	{
		private PodControl mPod;

		[SetUp]
		public void setUp()
		{
			Harness.endSession();
			Harness.freshSettings(Harness.Server);
			MainForm form = Harness.openMainWindow("Skip");
			Harness.waitFor(() => ITunesWatcher.instance() != null);
			Harness.ui(() => Harness.named<Button>(form, "mPodButton").PerformClick());
			mPod = Harness.named<PodControl>(form, "PodControl");
		}

		private void spot(string inPlaylist)
		{
			bool ready = false;
			// The button's enabled state is read inside Harness.ui on each poll, so a new run is
			// not started before the view accepts it.
			Harness.waitFor(() => { Harness.ui(() => ready = Harness.find<Button>(mPod, b => b.Text == "Create Spotted Playlist").Enabled); return ready; });
			Harness.ui(() => Harness.named<ComboBox>(mPod, "mPlaylistPopup").SelectedItem = inPlaylist);
			Harness.click(mPod, "Create Spotted Playlist");
		}

		private string status()
		{
			string text = null;
			Harness.ui(() => text = Harness.named<Label>(mPod, "mStatusLabel").Text);
			return text;
		}

		private static string[] tracks(string inPlaylist)
		{
			// Spot tracks have names beginning with "spot", so they all map to that one word and
			// the expected order can be written as fixed text.
			return ITunesAPI.getPlaylistNamed(inPlaylist).Tracks.Cast<IITTrack>().Select(t => t.Name.StartsWith("spot") ? "spot" : t.Name).ToArray();
		}

		[Test]
		public void spottedPlaylistHasEachSongFollowedByItsSpot()
		{
			// The pod view puts the watcher on hold, and its list offers original playlists but
			// not spotted copies.
			Assert.That(ITunesWatcher.instance().isOnHold(), Is.True);
			Harness.ui(() => Assert.That(Harness.named<ComboBox>(mPod, "mPlaylistPopup").Items, Does.Contain("Short").And.Not.Contain("Short - NorvaRia")));
			// The worker shows its progress through the window thread.
			bool offThread = false;
			Harness.ui(() => Harness.named<Label>(mPod, "mStatusLabel").TextChanged += (s, e) => offThread |= ((Control)s).InvokeRequired);
			spot("Short");
			Harness.waitFor(() => status() == "Done. Sync the playlist \"Short - NorvaRia\" to your iPod!");
			Assert.That(offThread, Is.False);
			// Paper Boats has no spot, so the next song follows it directly.
			Assert.That(tracks("Short - NorvaRia"), Is.EqualTo(new[] { "Morning Light", "spot", "Paper Boats", "Slow River", "spot" }));

			Harness.ui(() => mPod.activate());
			Harness.ui(() => Assert.That(Harness.named<ComboBox>(mPod, "mPlaylistPopup").Items, Does.Not.Contain("Short - NorvaRia")));
			// Pressing the live button leaves the pod view and takes the watcher off hold.
			Harness.ui(() => Harness.named<Button>(MainForm.instance(), "mLiveButton").PerformClick());
			Assert.That(ITunesWatcher.instance().isOnHold(), Is.False);
		}

		[Test]
		public void existingCopyIsReplacedOnlyAfterTheQuestion()
		{
			spot("Skip");
			Harness.waitFor(() => status().StartsWith("Done."));
			IITPlaylist first = ITunesAPI.getPlaylistNamed("Skip - NorvaRia");

			spot("Skip");
			// Spotting the same playlist again asks before replacing it. Cancel clears the status
			// and keeps the same playlist object. OK builds a new one and still leaves just one
			// playlist of that name.
			Harness.click(Harness.waitForForm("NorvaRia Alert"), "Cancel");
			Harness.waitFor(() => status() == "");
			Assert.That(ITunesAPI.getPlaylistNamed("Skip - NorvaRia"), Is.SameAs(first));

			spot("Skip");
			Harness.click(Harness.waitForForm("NorvaRia Alert"), "OK");
			Harness.waitFor(() => status().StartsWith("Done."));
			Assert.That(ITunesAPI.getPlaylistNamed("Skip - NorvaRia"), Is.Not.SameAs(first));
			Assert.That(ITunesAPI.getPlaylists().Cast<IITPlaylist>().Count(p => p.Name == "Skip - NorvaRia"), Is.EqualTo(1));

			// Without the service the copy stays as it was, and the status says so.
			IITPlaylist second = ITunesAPI.getPlaylistNamed("Skip - NorvaRia");
			StandIn gone = new StandIn();
			gone.Dispose();
			// serverLoc points at a StandIn that has been shut down, so the rebuild fails after
			// the replace question and the earlier copy must remain.
			Configuration.setConfig("serverLoc", gone.Api);
			spot("Skip");
			Harness.click(Harness.waitForForm("NorvaRia Alert"), "OK");
			Harness.waitFor(() => status() == "The playlist could not be spotted. Please try again later.");
			Assert.That(ITunesAPI.getPlaylistNamed("Skip - NorvaRia"), Is.SameAs(second));
		}

		[Test]
		public void playlistThatIsGoneIsReported()
		{
			IITPlaylist gone = ITunesAPI.addPlaylistNamed("Gone");
			// activate fills the list while the playlist still exists, so it can still be picked
			// after the playlist is deleted.
			Harness.ui(() => mPod.activate());
			ITunesAPI.deletePlaylist(gone);
			spot("Gone");
			Harness.waitFor(() => status() == "The selected playlist could not be found!");
		}
	}
}
