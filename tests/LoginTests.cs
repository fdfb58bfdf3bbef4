using System;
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

		[Test]
		public void mainWindowWithoutSessionShowsLoginPanel()
		{
			MainForm form = Harness.openMainWindow();
			LoginControl login = Harness.named<LoginControl>(form, "LoginControl");
			Assert.That(login, Is.Not.Null);
			Assert.That(Harness.named<TextBox>(login, "mUsernameField").Visible, Is.True);
			Assert.That(Harness.find<Button>(login, b => b.Text == "Skip Login For Now"), Is.Not.Null);
		}
	}
}
