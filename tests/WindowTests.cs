/*
 * Tests the main window's own behaviour outside playback: sending feedback, dragging the window by
 * its background and some labels, and its shaped outline. It also covers minimizing to the tray
 * and acting from its icon, plus the log and the settings file the window relies on. setUp ends
 * any session and writes fresh settings for the shared service before each test. Mouse input is
 * simulated by invoking a control's protected mouse handlers through reflection, and private
 * MainForm fields are reached through reflection too.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;

namespace norvaria.tests
{
	[TestFixture, NonParallelizable]
	public class WindowTests
	{
		[SetUp]
		public void setUp()
		{
			Harness.endSession();
			Harness.freshSettings(Harness.Server);
		}

		private static void sendFeedback(string inText)
		{
			// The Feedback... click goes through uiLater because it opens the feedback form. The
			// test then waits for that form, types inside Harness.ui, and presses Send.
			Harness.uiLater(() => Harness.click(MainForm.instance(), "Feedback..."));
			Form feedback = Harness.waitForForm("Feedback");
			Harness.ui(() => Harness.named<TextBox>(feedback, "mFeedbackField").Text = inText);
			Harness.click(feedback, "Send");
		}

		[Test]
		public void feedbackReachesTheService()
		{
			Harness.openMainWindow("Skip");
			sendFeedback("The spots are great");
			Harness.click(Harness.waitForForm("NorvaRia Alert"), "OK");
			// The service writes what it receives to feedback.txt in its State folder. Besides the
			// text, that includes the client and player versions and the recent log, shown here by
			// a line logged at startup.
			string received = File.ReadAllText(Path.Combine(Harness.Server.State, "feedback.txt"));
			Assert.That(received, Does.Contain("feedback: The spots are great"));
			Assert.That(received, Does.Contain("client_version: 1.0"));
			Assert.That(received, Does.Contain("itunes_version: stand-in 1.0"));
			Assert.That(received, Does.Contain("Creating main form"));
		}

		[Test]
		public void feedbackFailureIsShownAndLogged()
		{
			StandIn gone = new StandIn();
			Harness.freshSettings(gone);
			Harness.openMainWindow("Skip");
			// The service goes away once the watcher has reported the song and fetched its spot.
			Harness.waitFor(() => Harness.text("mCurrentSongLink") == "Night Drive" && ITunesWatcher.instance().testing_getCurrentDownloadedSpot() != null);
			gone.Dispose();
			sendFeedback("Nobody hears this");
			Form alert = Harness.waitForForm("NorvaRia Alert");
			Assert.That(Logger.spew(), Does.Contain("Major error while sending your feedback"));
			Harness.click(alert, "OK");
		}

		private static void mouse(Control inControl, string inEvent, int inX, int inY)
		{
			// OnMouseDown and OnMouseMove are protected on Control, so they are found by name and
			// invoked with a left-button event at the given point.
			typeof(Control).GetMethod("On" + inEvent, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(inControl, new object[] { new MouseEventArgs(MouseButtons.Left, 1, inX, inY, 0) });
		}

		[Test]
		public void windowDragsByBackgroundAndLabels()
		{
			MainForm form = Harness.openMainWindow("Skip");
			// The empty name stands for the form itself; the other three are child controls that
			// must also drag the window.
			foreach (string pressed in new[] { "", "versionLabel", "nonDefaultServerLabel", "mITunesStatusPanel" })
			{
				Harness.ui(() =>
				{
					Control control = pressed == "" ? form : Harness.named<Control>(form, pressed);
					Point start = form.Location;
					Cursor.Position = control.PointToScreen(new Point(3, 3));
					mouse(control, "MouseDown", 3, 3);
					// The cursor and the event point both move by (40, 25), and the form must move
					// by exactly that.
					Cursor.Position = new Point(Cursor.Position.X + 40, Cursor.Position.Y + 25);
					mouse(control, "MouseMove", 43, 28);
					Assert.That(form.Location, Is.EqualTo(new Point(start.X + 40, start.Y + 25)), pressed);
				});
			}
		}

		[Test]
		public void windowShapeLeavesOutEveryListedPixel()
		{
			Bitmap image = new Bitmap(3, 1);
			// The string lists pixels (0,0) and (2,0), which are left out, so only the middle
			// pixel of the three is inside the region.
			Region region = System.Drawing.Drawing2D.RegionConvert.RegionFromString(image, "0000,0000 0002,0000");
			Assert.That(new[] { region.IsVisible(0, 0), region.IsVisible(1, 0), region.IsVisible(2, 0) }, Is.EqualTo(new[] { false, true, false }));

			// The second shape comes from the pixels the first one noted in its file.
			Color clear = Color.FromArgb(255, 0, 255);
			// Pixels 1 and 2 take the clear colour, so only pixel 0 stays in each shape; both
			// calls are given the same file path.
			image.SetPixel(1, 0, clear);
			image.SetPixel(2, 0, clear);
			string noted = Path.Combine(Harness.tempFolder(), "shape");
			foreach (Region shape in new[] { System.Drawing.Drawing2D.RegionConvert.ConvertFromTransparentBitmap(image, clear, noted),
				System.Drawing.Drawing2D.RegionConvert.ConvertFromTransparentBitmap(image, clear, noted) })
			{
				Assert.That(new[] { shape.IsVisible(0, 0), shape.IsVisible(1, 0), shape.IsVisible(2, 0) }, Is.EqualTo(new[] { true, false, false }));
			}
		}

		[Test]
		public void minimizeRestoreAndCloseFromTheTray()
		{
			MainForm form = Harness.openMainWindow("Skip");
			// As a user does, it waits for the window to show the song: the taskbar form's first
			// layout (where it is not minimized) would otherwise come after the click and restore
			// the window.
			Harness.waitFor(() => Harness.text("mCurrentSongLink") == "Night Drive");
			Harness.ui(() => Harness.named<Button>(form, "mMinimizeButton").PerformClick());
			Assert.That(form.Visible, Is.False);
			ContextMenu tray = null;
			// mNotifyIcon is private. Its context menu's first item restores the window and its
			// second item quits.
			Harness.ui(() => tray = ((NotifyIcon)typeof(MainForm).GetField("mNotifyIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).ContextMenu);
			Harness.ui(() => tray.MenuItems[0].PerformClick());
			Assert.That(form.Visible, Is.True);

			Harness.ui(() => tray.MenuItems[1].PerformClick());
			Harness.waitFor(() => form.IsDisposed || !form.Visible);
			Assert.That(MainForm.fQuitting, Is.True);
			Assert.That(LoginModel.isLoggedOut(), Is.True);
			// fQuitting is static, so it is reset here; otherwise later tests in the same process
			// would see the program as quitting.
			MainForm.fQuitting = false;
		}

		[Test]
		public void logKeepsLastHundredLinesAndHidesPasswords()
		{
			for (int i = 0; i < 150; i++)
			{
				Logger.log("ring line " + i);
			}
			Logger.log("my password is hunter2");
			string recent = Logger.spew();
			Assert.That(recent, Does.Not.Contain("ring line 50\r\n"));
			Assert.That(recent, Does.Contain("ring line 51\r\n"));
			Assert.That(recent, Does.Contain("[log message possibly containing a password]"));
			Assert.That(recent, Does.Not.Contain("hunter2"));
			Assert.That(recent.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Length, Is.EqualTo(100));
			string logFile = Directory.GetFiles(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "log.txt", SearchOption.AllDirectories)[0];
			using (StreamReader reader = new StreamReader(new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			{
				Assert.That(reader.ReadToEnd(), Does.Contain("ring line 0\n"));
			}
		}

		[Test]
		public void settingsPersistAndSurviveAMissingOrBrokenFile()
		{
			Configuration.setConfig("noPause", true);
			Configuration.save();
			Configuration.test_reinit();
			Assert.That(Configuration.getBool("noPause", false), Is.True);

			string config = Directory.GetFiles(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "config.xml", SearchOption.AllDirectories)[0];
			// A truncated XML file is read as empty settings, so both keys fall back to their
			// defaults; a deleted file likewise gives the default server location.
			File.WriteAllText(config, "<norvaria><noPause>tr");
			Configuration.test_reinit();
			Assert.That(Configuration.getBool("noPause", false), Is.False);
			Assert.That(Configuration.getInt("token_id", -1), Is.EqualTo(-1));

			File.Delete(config);
			Configuration.test_reinit();
			Assert.That(Configuration.getString("serverLoc", Configuration.kDefaultServerLoc), Is.EqualTo(Configuration.kDefaultServerLoc));
		}
	}
}
