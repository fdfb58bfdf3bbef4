using System;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace norvaria.tests
{
	/// <summary>
	/// The tests share Harness's server, settings and single window thread, so they must not run at
	/// once.
	/// </summary>
	[TestFixture, NonParallelizable]
	public class BrowserTests
	{
		[SetUp]
		public void setUp()
		{
			// The earlier session ends first, so its watcher stops before the settings are reset.
			Harness.endSession();
			Harness.freshSettings(Harness.Server);
		}

		private static string page()
		{
			string text = null;
			// The page is read on the window thread, from the first browser control found in the
			// main window.
			Harness.ui(() => text = Harness.find<AxSHDocVw.AxWebBrowser>(MainForm.instance(), b => true).PageText);
			return text;
		}

		[Test]
		public void pagesLoadWithTheSessionCookie()
		{
			MainForm form = Harness.openMainWindow("Skip");
			Harness.ui(() => form.navigate(Harness.Server.Base + "/dj/1?client=1"));
			Assert.That(page(), Does.Contain("DJ DJ Nightowl has"));
			Assert.That(form.testing_navigate(Harness.Server.Base + "/start?client=1", false), Is.EqualTo(System.Net.HttpStatusCode.OK));
		}

		[Test]
		public void filterKeepsClientAddressesAndSendsOthersOut()
		{
			MainForm form = Harness.openMainWindow("Skip");
			// These four forms are expected to stay in the window.
			foreach (string kept in new[] { "http://a.example/x?client=1", "http://a.example/show_client/1", "http://a.example/landing", "javascript:void(0)" })
			{
				Assert.That(form.testing_willOpenExternally(kept), Is.False, kept);
			}
			Assert.That(form.testing_willOpenExternally("http://a.example/other"), Is.True);
			Assert.That(form.testing_willOpenExternally("marniscript:login"), Is.True);

			Harness.expectOpen("http://elsewhere.example/page");
			Harness.ui(() => form.navigate("http://elsewhere.example/page"));
			Harness.waitForOpen("http://elsewhere.example/page");
			// An ftp address is neither kept nor opened; it is only logged.
			Harness.ui(() => form.navigate("ftp://elsewhere.example/file"));
			Assert.That(Logger.spew(), Does.Contain("Not opening non-web URL externally: ftp://elsewhere.example/file"));
		}

		[Test]
		public void marniscriptLoginAndSignupShowTheLoginPanel()
		{
			MainForm form = Harness.openMainWindow("Skip");
			Harness.ui(() => form.navigate("marniscript:signup"));
			Assert.That(Harness.text("mLoginErrorLabel"), Does.StartWith("Once you've signed up"));
			Assert.That(LoginModel.isLoggedOut(), Is.True);

			// The signup step left the user logged out, so a new session is opened for the login
			// case.
			Harness.endSession();
			form = Harness.openMainWindow("Skip");
			Harness.ui(() => form.navigate("marniscript:login"));
			Assert.That(Harness.named<LoginControl>(form, "LoginControl"), Is.Not.Null);
		}

		[Test]
		public void expiredSessionLogsInAgainOnlyOnceAMinute()
		{
			// Sessions on this server last 2 seconds, so each 2500 ms sleep outlasts one.
			using (StandIn brief = new StandIn("--session-seconds 2"))
			{
				// setUp points the settings back at the shared server for the next test.
				Harness.freshSettings(brief);
				MainForm form = Harness.openMainWindow("Skip");
				Thread.Sleep(2500);
				Harness.ui(() => form.navigate(brief.Base + "/start?client=1"));
				Assert.That(form.testing_hadToRelogin(), Is.True);
				Assert.That(page(), Does.Contain("Welcome to NorvaRia, DJ Nightowl"));
				DateTime relogin = form.testing_getLastRelogin();

				Thread.Sleep(2500);
				Harness.ui(() => form.navigate(brief.Base + "/start?client=1"));
				// The second expiry comes about 2.5 s after the first re-login, well within a
				// minute, so the page says the session ended and the re-login time stays the same.
				Assert.That(page(), Does.Contain("Your session has ended"));
				Assert.That(form.testing_getLastRelogin(), Is.EqualTo(relogin));
			}
		}
	}
}
