using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace norvaria.tests
{
	/// <summary>
	/// The service stand-in on a free port of 127.0.0.1, for as long as it is needed.
	/// </summary>
	public class StandIn : IDisposable
	{
		private Process mProcess;
		public string Base;
		public string Api;
		public string State;

		public StandIn(string inOptions = "", string inState = null)
		{
			State = inState ?? Harness.tempFolder();
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			mProcess = Process.Start(new ProcessStartInfo("python3",
				"\"" + Path.Combine(Harness.Root, "stubs", "server", "server.py") + "\" --port " + port + " --state \"" + State + "\" " + inOptions)
				{ UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
			mProcess.BeginErrorReadLine();
			mProcess.StandardOutput.ReadLine();
			Base = "http://127.0.0.1:" + port;
			Api = Base + "/client/v2/api";
		}

		public string get(string inPath)
		{
			return new WebClient().DownloadString(Base + inPath);
		}

		public void Dispose()
		{
			mProcess.Kill();
		}
	}

	[SetUpFixture]
	public class Harness
	{
		public static string Root;
		public static StandIn Server;
		private static string sOpener;
		private static string sOpened;
		private static Form sHost;
		private static Thread sUiThread;

		[OneTimeSetUp]
		public void start()
		{
			// The program keeps its settings and log in isolated storage: these go to a folder of
			// the tests, not the user's.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", tempFolder());
			Root = TestContext.CurrentContext.TestDirectory;
			while (!File.Exists(Path.Combine(Root, "stubs", "server", "server.py")))
			{
				Root = Path.GetDirectoryName(Root);
			}
			sOpener = tempFolder();
			sOpened = Path.Combine(sOpener, "opened.txt");
			Environment.SetEnvironmentVariable("PATH", sOpener + ":" + Environment.GetEnvironmentVariable("PATH"));
			Environment.SetEnvironmentVariable("ITUNES_LIBRARY", Path.Combine(TestContext.CurrentContext.TestDirectory, "short-library.tsv"));
			Server = new StandIn();
		}

		[OneTimeTearDown]
		public void stop()
		{
			endSession();
			Server.Dispose();
		}

		public static string tempFolder()
		{
			string path = Path.Combine(Path.GetTempPath(), "norvaria-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// Settings as on a first start, pointed at the given server.
		/// </summary>
		public static void freshSettings(StandIn inServer)
		{
			Configuration.test_reinit();
			Configuration.setConfig("serverLoc", inServer.Api);
			Configuration.save();
		}

		/// <summary>
		/// Runs inAction on the one thread that owns every window of the tests, and waits for it.
		/// </summary>
		public static void ui(Action inAction)
		{
			lock (typeof(Harness))
			{
				// Closing the main window ends every message loop (Application.Exit); a new one is
				// started for the next test.
				if (sUiThread == null || !sUiThread.IsAlive)
				{
					ManualResetEvent ready = new ManualResetEvent(false);
					sUiThread = new Thread(() =>
					{
						sHost = new Form();
						IntPtr handle = sHost.Handle;
						ready.Set();
						Application.Run();
					});
					sUiThread.SetApartmentState(ApartmentState.STA);
					sUiThread.IsBackground = true;
					sUiThread.Start();
					ready.WaitOne();
				}
			}
			sHost.Invoke(inAction);
		}

		/// <summary>
		/// Starts inAction on the window thread without waiting, for actions that open a dialog.
		/// </summary>
		public static void uiLater(Action inAction)
		{
			ui(() => { });
			sHost.BeginInvoke(inAction);
		}

		/// <summary>
		/// The open window with this title, once it shows up.
		/// </summary>
		public static Form waitForForm(string inTitle)
		{
			Form found = null;
			waitFor(() => { ui(() => found = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == inTitle)); return found != null; });
			return found;
		}

		/// <summary>
		/// Clicks the button with this text in a window, on the window thread.
		/// </summary>
		public static void click(Control inParent, string inText)
		{
			ui(() => find<Button>(inParent, b => b.Text == inText).PerformClick());
		}

		public static void clickLink(Control inParent, string inText)
		{
			ui(() =>
			{
				LinkLabel link = find<LinkLabel>(inParent, l => l.Text == inText);
				typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
			});
		}

		/// <summary>
		/// Starts norvaria.exe as a user does, with a home folder of its own; its log is in there.
		/// </summary>
		public static Process startProgram(string inHome, string inArguments)
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(TestContext.CurrentContext.TestDirectory, "norvaria.exe") + "\" " + inArguments);
			info.UseShellExecute = false;
			info.EnvironmentVariables["HOME"] = inHome;
			info.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
			return Process.Start(info);
		}

		/// <summary>
		/// The program's log under a home folder, or "" before there is one.
		/// </summary>
		public static string programLog(string inHome)
		{
			string store = Path.Combine(inHome, ".config", ".isolated-storage");
			if (!Directory.Exists(store))
			{
				return "";
			}
			foreach (string log in Directory.GetFiles(store, "log.txt", SearchOption.AllDirectories))
			{
				using (StreamReader reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				{
					return reader.ReadToEnd();
				}
			}
			return "";
		}

		public static T find<T>(Control inParent, Func<T, bool> inWhich) where T : Control
		{
			foreach (Control c in inParent.Controls)
			{
				T found = (c as T != null && inWhich((T)c)) ? (T)c : find(c, inWhich);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public static T named<T>(Control inParent, string inName) where T : Control
		{
			return find<T>(inParent, c => c.Name == inName);
		}

		public static void waitFor(Func<bool> inCondition, int inSeconds = 30)
		{
			DateTime end = DateTime.Now.AddSeconds(inSeconds);
			while (!inCondition())
			{
				Assert.That(DateTime.Now, Is.LessThan(end), "timed out");
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// Mono 6.8 hands an address to Process.Start as a program to run, found in PATH (its
		/// xdg-open fallback never runs), so the tests stand in for the system browser with a
		/// program at that address under a folder of PATH, which notes that it was opened.
		/// </summary>
		public static void expectOpen(string inURL)
		{
			string path = sOpener + "/" + inURL;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, "#!/bin/sh\necho '" + inURL + "' >> '" + sOpened + "'\n");
			Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
		}

		/// <summary>
		/// Waits until the address has been handed to the system browser.
		/// </summary>
		public static void waitForOpen(string inURL)
		{
			waitFor(() => File.Exists(sOpened) && File.ReadAllLines(sOpened).Contains(inURL));
		}

		/// <summary>
		/// Ends the session of an earlier test, so its watcher stops.
		/// </summary>
		public static void endSession()
		{
			if (ITunesWatcher.instance() != null)
			{
				ITunesWatcher.instance().setIsOnHold(true);
			}
			SpotAPI.Logout();
			if (!LoginModel.isLoggedOut())
			{
				LoginModel.setLoggedOut(true);
				Thread.Sleep(1500);
			}
		}

		/// <summary>
		/// Opens the main window as Program does, after the session of an earlier test has ended.
		/// </summary>
		public static MainForm openMainWindow(string inPlaylist)
		{
			Assert.That(LoginModel.doLogin("dj@example.com", "spin1234", false), Is.True);
			ITunesAPI.getPlaylistNamed(inPlaylist).PlayFirstTrack();
			return openMainWindow();
		}

		public static string text(string inControl)
		{
			string text = null;
			ui(() => text = named<Control>(MainForm.instance(), inControl).Text);
			return text;
		}

		public static MainForm openMainWindow()
		{
			ui(() => new DummyDockForm(SpotAPI.getStartURL()).Show());
			return MainForm.instance();
		}
	}
}
