/*
 * Drives the login flow end to end against a StandIn service and the real main window. It checks
 * what the login panel shows, which credentials end up in the settings, and how tokens and
 * sessions are reused. Every test starts from setUp, which ends any session and writes fresh
 * settings pointing at Harness.Server, so no test depends on another's login. The fixture is
 * NonParallelizable because the tests share the single main form, the static Configuration and
 * SpotAPI state, and the watcher. Small helpers wrap the panel steps a user takes, so each test
 * reads as a sequence of clicks and checks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace norvaria.tests
{
	[TestFixture, NonParallelizable]
	public class LoginTests
	{
		[SetUp]
		public void setUp()
		{
			Harness.endSession();
			Harness.freshSettings(Harness.Server);
		}

		/// <summary>
		/// Finds the panel by name in the window that openMainWindow returns; a missing panel comes
		/// back as null, which the first test checks against.
		/// </summary>
		private static LoginControl loginPanel()
		{
			return Harness.named<LoginControl>(Harness.openMainWindow(), "LoginControl");
		}

		private static void logIn(LoginControl inPanel, string inEmail, string inPassword, bool inKeep)
		{
			// All three fields are set in one Harness.ui call before the button is clicked, so the
			// login reads them together; inKeep sets the auto-login box that decides whether the
			// token is stored.
			Harness.ui(() =>
			{
				inPanel.setUsername(inEmail);
				inPanel.setPassword(inPassword);
				inPanel.setAutoLogin(inKeep);
			});
			Harness.click(inPanel, "&Login");
		}

		private static bool showsSpotPanel()
		{
			bool shown = false;
			// shown is written inside the lambda and read after Harness.ui returns, so this relies
			// on that call having run the lambda by then.
			Harness.ui(() => shown = Harness.named<Panel>(MainForm.instance(), "mSpotPanel") != null);
			return shown;
		}

		[Test]
		public void mainWindowWithoutSessionShowsLoginPanel()
		{
			LoginControl login = loginPanel();
			Assert.That(login, Is.Not.Null);
			Assert.That(Harness.named<TextBox>(login, "mUsernameField").Visible, Is.True);
			Assert.That(Harness.find<Button>(login, b => b.Text == "Skip Login For Now"), Is.Not.Null);
		}

		[Test]
		public void startStoresServerAndLogsInByRememberedToken()
		{
			// Runs the built program as its own process in an empty home folder, passing serverLoc
			// on its command line, and kills it once its log shows the main form being created.
			string home = Harness.tempFolder();
			Process program = Harness.startProgram(home, "serverLoc " + Harness.Server.Api);
			Harness.waitFor(() => Harness.programLog(home).Contains("Creating main form"));
			program.Kill();
			Assert.That(Harness.programLog(home), Does.Contain("setting serverLoc to " + Harness.Server.Api));
			// The config file is looked for next to the first log.txt found anywhere under the
			// home folder, so the test follows wherever the program placed its settings.
			string config = Path.Combine(Path.GetDirectoryName(Directory.GetFiles(home, "log.txt", SearchOption.AllDirectories)[0]), "config.xml");

			// The token is remembered by the service across its restart, as by the program.
			NorvaRia.UserToken token;
			string state;
			// A first StandIn issues the token; its State is handed to a second StandIn so that
			// the second accepts a token the first one issued.
			using (StandIn before = new StandIn())
			{
				Harness.freshSettings(before);
				token = SpotAPI.Login("dj@example.com", "spin1234").token;
				state = before.State;
			}
			using (StandIn again = new StandIn("", state))
			{
				// The config is written by hand with auto-login on and all three token parts, so
				// the restarted program has no password and can only get in by token;
				// trackChangedWith in the log shows it went on past login.
				File.WriteAllText(config, "<norvaria><serverLoc>" + again.Api + "</serverLoc><autologin>True</autologin><token>" + token.token
					+ "</token><token_id>" + token.id + "</token_id><token_session>" + token.session + "</token_session></norvaria>");
				program = Harness.startProgram(home, "serverLoc " + again.Api);
				try
				{
					Harness.waitFor(() => Harness.programLog(home).Contains("trackChangedWith"));
					Assert.That(Harness.programLog(home), Does.Contain("LoginViaToken"));
				}
				finally
				{
					// Killing in finally keeps the process from outliving a failed wait or
					// assertion.
					program.Kill();
				}
			}
		}

		private static bool checkForNewVersion()
		{
			// Calls the private static Program.checkForNewVersion through reflection with no
			// target and no arguments; if that method is renamed or stops being static, GetMethod
			// returns null and the call throws NullReferenceException.
			return (bool)typeof(Program).GetMethod("checkForNewVersion", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		}

		[Test]
		public void offeredUpdateGoesOnOnlyWhenAccepted()
		{
			// The service reports 9.0 as the newest version, so the program sees an update on
			// offer.
			using (StandIn newer = new StandIn("--latest-version 9.0"))
			{
				Harness.freshSettings(newer);
				Harness.expectOpen(newer.Base + "/download");
				bool? result = null;
				// uiLater is used because the check stays in the update dialog until a button is
				// pressed. The test thread presses the button, then polls result, where null means
				// the call has not returned yet. OK gives true and opens the download page, while
				// Quit gives false.
				Harness.uiLater(() => result = checkForNewVersion());
				Harness.click(Harness.waitForForm("NorvaRia Update"), "OK");
				Harness.waitFor(() => result != null);
				Assert.That(result, Is.True);
				Harness.waitForOpen(newer.Base + "/download");

				result = null;
				Harness.uiLater(() => result = checkForNewVersion());
				Harness.click(Harness.waitForForm("NorvaRia Update"), "Quit");
				Harness.waitFor(() => result != null);
				Assert.That(result, Is.False);
			}
		}

		[Test]
		public void unreachableServerOffersRetry()
		{
			// The StandIn is disposed before the settings use it, so the version check reaches a
			// service that has been shut down and shows its retry dialog; Cancel there returns
			// false.
			StandIn gone = new StandIn();
			gone.Dispose();
			Harness.freshSettings(gone);
			bool? result = null;
			Harness.uiLater(() => result = checkForNewVersion());
			Harness.click(Harness.waitForForm("Network Flop"), "Cancel");
			Harness.waitFor(() => result != null);
			Assert.That(result, Is.False);
		}

		[Test]
		public void loginKeepsTokenOnlyWhenAsked()
		{
			// Every page the browser loads, the start page and then the song's, loads on the
			// window thread, not the music watcher's.
			ITunesAPI.getPlaylistNamed("Skip").PlayFirstTrack();
			LoginControl panel = loginPanel();
			// mBrowser is private, so it is read through reflection on the form instance.
			AxSHDocVw.AxWebBrowser browser = (AxSHDocVw.AxWebBrowser)typeof(MainForm).GetField("mBrowser", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MainForm.instance());
			bool elsewhere = false;
			Harness.ui(() =>
			{
				// The window thread is captured inside Harness.ui, and each later page load
				// compares against it; elsewhere stays false only if no NavigateComplete2 fired on
				// another thread.
				Thread window = Thread.CurrentThread;
				browser.NavigateComplete2 += (sender, e) => elsewhere |= Thread.CurrentThread != window;
			});
			logIn(panel, "dj@example.com", "spin1234", true);
			Assert.That(showsSpotPanel(), Is.True);
			Harness.waitFor(() => browser.PageText.Contains("Now playing: Night Drive by Copper Hill"));
			Assert.That(elsewhere, Is.False);
			// Each token check follows test_reinit. With keep on, the token is present and
			// doTokenLogin succeeds; with keep off, it is empty and doTokenLogin fails.
			Configuration.test_reinit();
			Assert.That(Configuration.getString("token"), Is.Not.Empty);
			Assert.That(LoginModel.doTokenLogin(), Is.True, "the next start logs in by token");

			Harness.endSession();
			logIn(loginPanel(), "dj@example.com", "spin1234", false);
			Configuration.test_reinit();
			Assert.That(Configuration.getString("token"), Is.Empty);
			Assert.That(LoginModel.doTokenLogin(), Is.False);
		}

		[Test]
		public void wrongPasswordShowsErrorAndKeepsNoToken()
		{
			LoginControl panel = loginPanel();
			logIn(panel, "dj@example.com", "wrong", true);
			// A refused login shows the error label, leaves the spot panel absent, and stores no
			// token even though keep was asked for.
			Assert.That(Harness.named<Label>(panel, "mLoginErrorLabel").Visible, Is.True);
			Assert.That(showsSpotPanel(), Is.False);
			Assert.That(Configuration.getString("token"), Is.Empty);
		}

		[Test]
		public void skipLoginReusesStoredAnonymousToken()
		{
			LoginControl panel = loginPanel();
			Harness.click(panel, "Skip Login For Now");
			Assert.That(showsSpotPanel(), Is.True);
			Assert.That(Configuration.getBool("isAnonymous", false), Is.True);
			// The anonymous token's id is kept so that the second skip, after logout, can be
			// checked to reuse it rather than get a new one.
			int first = SpotAPI.getToken().id;

			// The logout handler is called directly, with null sender and arguments.
			Harness.ui(() => MainForm.instance().mLogoutButton_Click(null, null));
			Harness.click(panel, "Skip Login For Now");
			Assert.That(SpotAPI.getToken().id, Is.EqualTo(first));
		}

		[Test]
		public void loginLinksOpenForgotPasswordAndSignup()
		{
			Harness.expectOpen(Harness.Server.Base + "/forgot_password");
			Harness.expectOpen("http://classic.musicservice.example/user/signup");
			LoginControl panel = loginPanel();
			Harness.clickLink(panel, "Trouble logging in?");
			Harness.clickLink(panel, "Not a member? Sign up!");
			Harness.waitForOpen(Harness.Server.Base + "/forgot_password");
			Harness.waitForOpen("http://classic.musicservice.example/user/signup");
		}

		[Test]
		public void logoutForgetsTokenAndStopsWatcher()
		{
			logIn(loginPanel(), "dj@example.com", "spin1234", true);
			Harness.waitFor(() => ITunesWatcher.instance() != null);
			Harness.ui(() => MainForm.instance().mLogoutButton_Click(null, null));
			Assert.That(Harness.named<LoginControl>(MainForm.instance(), "LoginControl").Parent, Is.Not.Null);
			Configuration.test_reinit();
			Assert.That(Configuration.getString("token"), Is.Empty);
			Harness.waitFor(() => Logger.spew().Contains("ITunesWatcherThread shutting down"));
		}

		[Test]
		public void expiredSessionLogsInAgainOnce()
		{
			// Sessions last one second here and the test sleeps 1500 ms, so the first NowPlaying
			// is made with an expired session. It still returns spot 1 and the session id changes,
			// showing that SpotAPI logged in again by itself.
			using (StandIn brief = new StandIn("--session-seconds 1"))
			{
				Harness.freshSettings(brief);
				SpotAPI.Login("dj@example.com", "spin1234");
				string session = SpotAPI.getToken().session;
				Thread.Sleep(1500);
				NorvaRia.NowPlayingResponse response = SpotAPI.NowPlaying("Morning Light", "The Lanterns", "", "", 8, 0);
				Assert.That(response.spot_id, Is.EqualTo(1));
				Assert.That(SpotAPI.getToken().session, Is.Not.EqualTo(session));

				// After logout, a login with unknown credentials leaves no valid session, so
				// renewal cannot succeed and NowPlaying throws the SoapException "Login required"
				// rather than retrying.
				SpotAPI.Logout();
				SpotAPI.Login("nobody@example.com", "x");
				Assert.That(() => SpotAPI.NowPlaying("Morning Light", "The Lanterns", "", "", 8, 0),
					Throws.TypeOf<System.Web.Services.Protocols.SoapException>().With.Message.EqualTo("Login required"));
			}
		}
	}
}
