using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;

namespace norvaria
{
	public class Program
	{
        #region Methods to Bring Existing Instance to Front
        private const int WS_SHOWNORMAL = 1;

        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        #endregion

        [STAThread]
		static void Main(string[] args)
		{
            // Single-instance check by process name: any other process sharing this name counts as
            // a running copy.
            string current = Process.GetCurrentProcess().ProcessName;

            // Get all processes by this name
            Process[] processes = Process.GetProcessesByName(current);

            //Check if more than one instance of same app is running
            if (processes.Length > 1)
            {
                //More than one app instance is running, Find the other one and bring it to front
                for (int i = 0; i < processes.Length; i++)
                {
                    if (processes[i].Id != Process.GetCurrentProcess().Id)
                    {
                        // Shows and focuses the other copy's main window; this copy then exits
                        // without logging or starting.
                        HandleRunningInstance(processes[i]);
                    }
                }
                return;
            }
			Logger.log("starting up");
	
			// check for serverLoc argument, accept it if provided
	
			if (args.Length >= 1 && args[0].Equals("serverLoc"))
			{
				// "serverLoc" with no value resets the stored server to the default.
				string serverLoc = (args.Length >= 2 ? args[1] : Configuration.kDefaultServerLoc);
				Logger.log("setting serverLoc to " + serverLoc);
				// this hopefully is a bogus operation just to make sure that the config file
				// directory exists
				Configuration.getString("serverLoc");
				Configuration.setConfig("serverLoc", serverLoc);
			}
	
			// first, check for new version
			Logger.log("Checking for new version");
	
			try 
			{
				// A false result means the user declined a required update or chose to quit; the
				// app stops before login.
				if (!checkForNewVersion())
				{
					Application.Exit();
					return;
				}
			}
			catch (Exception e)
			{
				// the check failed
				MajorErrorHandler.happened("checking for an updated version", e);
				// Any error other than the network retry inside checkForNewVersion is reported and
				// startup continues.
				Logger.log("Exception while checking for new version: " + e.ToString());
				// just continue...
			}

			// now do the normal stuff designed by the man

			try 
			{
				Configuration.getString("username");
				// Autologin is on unless the stored value is something other than "True"; a
				// missing key counts as on.
				bool autologin = Configuration.getString("autologin", "True").Equals("True");
				if (autologin)
					LoginModel.doTokenLogin();
				
				// Blocks until the message loop ends; exceptions escaping it land in the handlers
				// below.
				Application.Run(new DummyDockForm(SpotAPI.getStartURL()));
			}
			catch (SpotException e)
			{
				// the seasoned veteran takes many things in stride; if all is well, the user likely terminated not by choice
				if (!MainForm.fQuitting)
				{
					// Errors are reported only when the main form isn't quitting, so exceptions
					// thrown during shutdown pass silently.
					MajorErrorHandler.happened(
						"going about our normal spot business (" + e.getText() + ")",
						e);
					Application.Exit();
				}
			}
			catch (Exception e)
			{
				if (!MainForm.fQuitting)
				{
					MajorErrorHandler.happened("going about our normal spot business", e);
					Logger.log("exception caught " + e.ToString());
				}
			}
		}
		
		/// <summary>
		/// Returns true to carry on with startup. It keeps retrying while network errors occur and
		/// the user picks OK.
		/// </summary>
		private static bool checkForNewVersion()
		{		
			Logger.log("checking for new version with server: " + Configuration.getString("serverLoc", Configuration.kDefaultServerLoc));
			SpotService api = new SpotService();
			
			while (true)
			{
				try
				{
					norvaria.NorvaRia.CheckVersionResponse response =
						api.CheckVersion(Application.ProductVersion);
				
					if (response.result.result_code == 200)
					{
						if (response.update_available)
						{
							NewVersionForm newVersionForm = new NewVersionForm(response.update_url);
							// Any dialog result other than OK stops startup, so an available
							// update must be accepted to continue.
							if (newVersionForm.ShowDialog() != DialogResult.OK)
								return false;
						}
						Logger.log("returning from checkForNewVersion");
						return true;
					}
					// A non-200 result from the server also stops startup, without any message.
					return false;
				}
				catch (System.Net.WebException e)
				{
					Logger.log("Web exception while looking for new version: " + e.ToString());
					DialogResult result = MessageBox.Show(
						"NorvaRia is having trouble accessing the network. " +
						"Please make sure that your firewall isn't blocking NorvaRia and that " +
						"you are connected to the Internet. " +
						"Click \"OK\" to try again, or \"Cancel\" to quit.",
						"Network Flop",
						MessageBoxButtons.OKCancel,
						MessageBoxIcon.Stop,
						MessageBoxDefaultButton.Button1
						);

					if (result == DialogResult.Cancel)
						return false;
				}
			}
		}
        /// <summary>
        /// ShowWindowAsync restores the window if minimized, then SetForegroundWindow brings it in
        /// front.
        /// </summary>
        public static void HandleRunningInstance(Process instance)
        {
            ShowWindowAsync(instance.MainWindowHandle, WS_SHOWNORMAL);
            SetForegroundWindow(instance.MainWindowHandle);
        }
	}
}
