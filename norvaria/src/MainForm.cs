/*
 * A borderless main window that stays out of the taskbar. It hosts an embedded IE browser for
 * server pages, shows the current iTunes song and artist (or the playing spot and its DJ) as
 * clickable links, and slides a record panel in and out. The constructor checks for a session
 * token: without one the login control becomes the content, otherwise showSpotPanel sets the
 * browser's session cookie, starts the iTunes watcher on a background thread and navigates.
 * mControlsPanel holds one content control at a time (login, spot panel or pod control), swapped
 * by Clear then Add. Methods that worker threads call re-enter themselves on the UI thread through
 * Invoke. BeforeNavigate2 cancels every browser navigation except four URL patterns, sending web
 * URLs to the external browser.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Threading;
using System.Diagnostics;
using System.Web;
using System.IO;

using iTunesLib;
using System.Runtime.InteropServices;

namespace norvaria {
    public partial class MainForm : BaseForm
    {
	/// <summary>
	/// Index and flag passed to GetWindowLong/SetWindowLong to read and extend the window's
	/// extended style.
	/// </summary>
	const int GWL_EXSTYLE = -20;
	const int WS_EX_TOOLWINDOW = 0x00000080;
	const int WS_EX_APPWINDOW = 0x00040000;
	/// <summary>
	/// Set by the constructor; instance() returns the most recently constructed form, or null
	/// before any.
	/// </summary>
	protected static MainForm sInstance = null;
	/// <summary>
	/// Set to true by disposeSelf once shutdown starts; nothing in this class resets it.
	/// </summary>
	public static bool fQuitting = false;

	/// <summary>
	/// Stores a cookie for a URL in the WinINet cookie store, which the embedded IE browser reads;
	/// setCookieFromSession puts the session token there.
	/// </summary>
	[DllImport("wininet.dll", SetLastError=true, CharSet=CharSet.Auto, EntryPoint="InternetSetCookie")]
	public static extern bool InternetSetCookie(string lpszUrlName, 
	    string lpszCookieName, string lpszCookieData);

	/// <summary>
	/// navigate passes the browser handle to freeze its drawing during navigation, and IntPtr.Zero
	/// to unfreeze it.
	/// </summary>
	[DllImport("user32.dll", EntryPoint="LockWindowUpdate")]
	public static extern bool LockWindowUpdate(IntPtr hWndLock);
	[DllImport("user32.dll", EntryPoint="SetWindowLong")]
	public static extern int SetWindowLong(IntPtr window, int index, int value);
	[DllImport("user32.dll", EntryPoint="GetWindowLong")]
	public static extern int GetWindowLong(IntPtr window, int index);

	/// <summary>
	/// Passed by ref as the last (headers) argument of every mBrowser.Navigate call.
	/// </summary>
	protected object mSessionCookie;		// we give this to IE for cookies.
	/// <summary>
	/// Used as a set of live worker threads: each key is a Thread, each value an empty string.
	/// disposeSelf aborts every key.
	/// </summary>
	protected Hashtable workerThreads = new Hashtable();
	/// <summary>
	/// Navigate takes its optional arguments by ref, so a null field is needed to pass for flags,
	/// target frame and post data.
	/// </summary>
	protected object mNull = null;
	/// <summary>
	/// Remembered so a successful re-login can reload the same page.
	/// </summary>
	protected string mLastNavigateURL = "";
	protected string mCurrentSongLinkURL;
	protected string mCurrentArtistLinkURL;
	/// <summary>
	/// Compared in mBrowser_NavigateComplete2 so a re-login happens at most once per minute; the
	/// distant past lets the first restart request through.
	/// </summary>
	protected DateTime mLastRelogin = DateTime.Now.AddYears(-20);	// initialize to distant past.

	/// <summary>
	/// Each delegate matches one method's signature so that method can Invoke itself on the UI
	/// thread.
	/// </summary>
	private delegate void stringCallback(string text);
	private delegate void twoStringCallback(string str1, string str2);
	private delegate void showSpotPanelCallback(string inLastSpotName, string inLastDJName, int inLastSpotID,
	    string inSpotPage, string inSpotLink, string inDJLink);
	private delegate void simpleCallback();

	/// <summary>
	/// Added to the screen mouse position while dragging to give the new window location.
	/// </summary>
	private System.Drawing.Point mMouseOffset;		// the offset from the click point to the window origin.
	/// <summary>
	/// Kept in step with this form: moved while dragging and minimized alongside it.
	/// </summary>
	private DummyDockForm mDummyDockForm = null;
	/// <summary>
	/// Assigned on the background thread started in showSpotPanel, or through setITunesWatcher.
	/// </summary>
	protected ITunesWatcher mITunesWatcher = null;
	private LoginControl loginControl = new LoginControl();
	protected string mBrowserURL = "";
	/// <summary>
	/// True only once the record panel has fully slid in, false once it has fully slid out; the
	/// timer tick uses it to pick the slide direction.
	/// </summary>
	private bool fRecordPanelVisible = false;
	/// <summary>
	/// Set after a successful server-requested re-login; read through testing_hadToRelogin.
	/// </summary>
	private bool fHadToRelogin = false;
	private PodControl podControl = new PodControl();
	private System.ComponentModel.IContainer components;

	private AxSHDocVw.AxWebBrowser mBrowser;
	private System.Windows.Forms.LinkLabel mCurrentSongLink;
	private System.Windows.Forms.LinkLabel mCurrentArtistLink;
	private System.Windows.Forms.Button mSpotButton;
	private System.Windows.Forms.Panel mITunesStatusPanel;
	private System.Windows.Forms.Button mStopSpotButton;
	private System.Windows.Forms.Button mMinimizeButton;
	private System.Windows.Forms.Button mCloseButton;
	private System.Windows.Forms.Timer mPanelmationTimer;
	private System.Windows.Forms.Label mCurrentArtistLinkLabel;
	private System.Windows.Forms.Label mCurrentSongLinkLabel;
	private System.Windows.Forms.Label versionLabel;
	private System.Windows.Forms.Label nonDefaultServerLabel;
	private System.Windows.Forms.Panel mSpotPanel;
	private System.Windows.Forms.Panel mControlsPanel;
	private RecordControl mRecordControl;
	private System.Windows.Forms.Button mFeedbackButton;
	private System.Windows.Forms.Button mSettingsButton;
	private System.Windows.Forms.Button mLogoutButton;
	private System.Windows.Forms.Button mPodButton;
	private System.Windows.Forms.Button mLiveButton;
	private System.Windows.Forms.ContextMenu mNotifyContextMenu;
	private System.Windows.Forms.MenuItem mRestoreItem;
	private System.Windows.Forms.MenuItem mCloseItem;
	private System.Windows.Forms.NotifyIcon mNotifyIcon;

	/// <summary>
	/// Sets sInstance first so instance() works during the rest of construction, then builds the
	/// controls, sizes the browser and chooses the login or spot content.
	/// </summary>
	public MainForm(string start_url, DummyDockForm inDockForm)
	{
	    sInstance = this;

	    Logger.log("Creating main form");

	    //
	    // Required for Windows Form Designer support
	    //
	    InitializeComponent();
	    
	    versionLabel.Text = Application.ProductVersion;
	    // With the fixed 365x410 borderless size this gives a 345x245 browser.
	    mBrowser.Width = Width - 20;
	    mBrowser.Height = Height - 165;
	    //
	    // Make the form have rounded corners
	    //
	    this.Region = System.Drawing.Drawing2D.RegionConvert.RegionFromString((Bitmap) BackgroundImage,"0000,0000 0001,0000 0002,0000 0003,0000 0004,0000 0005,0000 0006,0000 0007,0000 0008,0000 0009,0000 0355,0000 0356,0000 0357,0000 0358,0000 0359,0000 0360,0000 0361,0000 0362,0000 0363,0000 0364,0000 0000,0001 0001,0001 0002,0001 0003,0001 0004,0001 0005,0001 0006,0001 0358,0001 0359,0001 0360,0001 0361,0001 0362,0001 0363,0001 0364,0001 0000,0002 0001,0002 0002,0002 0003,0002 0004,0002 0360,0002 0361,0002 0362,0002 0363,0002 0364,0002 0000,0003 0001,0003 0002,0003 0003,0003 0361,0003 0362,0003 0363,0003 0364,0003 0000,0004 0001,0004 0002,0004 0362,0004 0363,0004 0364,0004 0000,0005 0001,0005 0363,0005 0364,0005 0000,0006 0001,0006 0363,0006 0364,0006 0000,0007 0364,0007 0000,0008 0364,0008 0000,0009 0364,0009 0000,0400 0364,0400 0000,0401 0364,0401 0000,0402 0364,0402 0000,0403 0001,0403 0363,0403 0364,0403 0000,0404 0001,0404 0363,0404 0364,0404 0000,0405 0001,0405 0002,0405 0362,0405 0363,0405 0364,0405 0000,0406 0001,0406 0002,0406 0003,0406 0361,0406 0362,0406 0363,0406 0364,0406 0000,0407 0001,0407 0002,0407 0003,0407 0004,0407 0360,0407 0361,0407 0362,0407 0363,0407 0364,0407 0000,0408 0001,0408 0002,0408 0003,0408 0004,0408 0005,0408 0006,0408 0358,0408 0359,0408 0360,0408 0361,0408 0362,0408 0363,0408 0364,0408 0000,0409 0001,0409 0002,0409 0003,0409 0004,0409 0005,0409 0006,0409 0007,0409 0008,0409 0009,0409 0355,0409 0356,0409 0357,0409 0358,0409 0359,0409 0360,0409 0361,0409 0362,0409 0363,0409 0364,0409 0365,0409");
            // Needed before any drag or minimize, since both call into the dock form.
            mDummyDockForm = inDockForm;

            // and make us not show in the task bar.
            int window_properties = GetWindowLong(this.Handle, GWL_EXSTYLE);
            // OR-ing keeps the existing extended bits; a tool window stays out of the taskbar,
            // leaving the tray icon as the way back.
            SetWindowLong(this.Handle, GWL_EXSTYLE, window_properties | WS_EX_TOOLWINDOW);

	    setPosition();

	    // No token means no session, so the early return skips the cookie, the iTunes thread and
	    // the first navigation.
	    if (SpotAPI.getToken() == null)
	    {
		// if we don't have a valid session, we need to login.
		showLoginPanel("");
		return;
	    }
	    showSpotPanel(start_url);
	}

	/// <summary>
	/// Replaces whatever mControlsPanel holds with the login control and shows inMessage on it; an
	/// empty string is used when there is nothing to say.
	/// </summary>
	public void showLoginPanel(string inMessage)
	{
	    mControlsPanel.Controls.Clear();
	    mControlsPanel.Controls.Add(loginControl);
	    loginControl.endLoginDisplay();
	    loginControl.setMessage(inMessage);
	    loginControl.Focus();
	    loginControl.focus();
	    this.ActiveControl = loginControl;
	}

	/// <summary>
	/// Puts the record panel off-screen to the left so the timer can slide it in. With its
	/// 368-pixel width, X becomes -368. The cookie is set before navigating so the first page
	/// request carries the session.
	/// </summary>
	public void showSpotPanel(string start_url)
	{
	    // hide the record panel initially.
	    this.mRecordControl.Location = new Point(-mRecordControl.Width, mRecordControl.Location.Y);

	    // set the cookie from our session.
	    this.setCookieFromSession();

	    // fire up iTunes.
	    ThreadStart iTunesThreadStart = new ThreadStart(startTunes);
	    // The watcher is built off the UI thread, so mITunesWatcher keeps its previous value until
	    // startTunes finishes.
	    Thread iTunesThread = new Thread(iTunesThreadStart);
	    iTunesThread.Start();

	    // The red server label only shows text when a non-default server location is configured.
	    string serverLoc = Configuration.getString("serverLoc", Configuration.kDefaultServerLoc);
	    if (serverLoc != Configuration.kDefaultServerLoc)
	    {
		setNonDefaultServerLoc(serverLoc);
	    }

	    // show the correct page.
	    this.navigate(start_url);

	    // Clear then Add leaves the spot panel as the only content, dropping the login or pod
	    // control.
	    mControlsPanel.Controls.Clear();
	    mControlsPanel.Controls.Add(mSpotPanel);

	    // Show the DJ control buttons (Pods and Live)
	    mPodButton.Visible = true;
            // Both Visible and Show are set; the designer starts these two buttons hidden.
            mPodButton.Show();
            mLiveButton.Visible = true;
            mLiveButton.Show();

	    this.ActiveControl = mSpotPanel;
	}

	public static MainForm instance()
	{
	    return sInstance;
	}
	/// <summary>
	/// Shows an empty label for the default location, otherwise the location itself.
	/// </summary>
	public void setNonDefaultServerLoc(string serverLoc)
	{
	    if (serverLoc.Equals(Configuration.kDefaultServerLoc))
	    {
		nonDefaultServerLabel.Text = "";
	    }
	    else
	    {
		nonDefaultServerLabel.Text = serverLoc;
	    }
	}
	public void setITunesWatcher(ITunesWatcher inWatcher)
	{
	    mITunesWatcher = inWatcher;
	}
	/// <summary>
	/// Runs on the thread started by showSpotPanel; the watcher gets this form so it can call back
	/// into it.
	/// </summary>
	public void startTunes()
	{
	    mITunesWatcher = new ITunesWatcher(this);
	}

	/// <summary>
	/// Hashtable.Add throws ArgumentException if the same thread is registered twice.
	/// </summary>
	public void addWorker(Thread inThread)
	{
	    workerThreads.Add(inThread, "");
	}

	/// <summary>
	/// Removing a thread that was never added does nothing.
	/// </summary>
	public void removeWorker(Thread inThread)
	{
	    workerThreads.Remove(inThread);
	}

	// any thread can call this to request the iTunes panel be shown.
	public void showITunesPanel()
	{
	    // Invoke blocks the calling thread until the UI thread has run this method.
	    if (mITunesStatusPanel.InvokeRequired)
	    {
		simpleCallback c = new simpleCallback(showITunesPanel);
		this.Invoke(c);
		return;
	    }

	    // Restores the song-mode headings, placeholder text and button that the six-argument
	    // showSpotPanel replaces; both links are disabled until a track is set.
	    mCurrentSongLinkLabel.Text = "Current Song:";
	    mCurrentArtistLinkLabel.Text = "Current Artist:";
	    mCurrentSongLink.Text = "No Song Playing";
	    mCurrentArtistLink.Text = "No Song Playing";
	    mCurrentArtistLink.Enabled = false;
	    mCurrentArtistLink.LinkBehavior = LinkBehavior.NeverUnderline;
	    mCurrentSongLink.Enabled = false;
	    mCurrentSongLink.LinkBehavior = LinkBehavior.NeverUnderline;
	    mStopSpotButton.Visible = false;
	    mSpotButton.Visible = true;
	}

	/// <summary>
	/// Same check with redirects followed.
	/// </summary>
	public System.Net.HttpStatusCode testing_navigate(String inURL)
	{
	    return this.testing_navigate(inURL, true);
	}

	public RecordControl getRecordControl()
	{
	    return mRecordControl;
	}
	/// <summary>
	/// Requests the URL directly, outside the browser, with the session cookie and reports the HTTP
	/// status. A URL that mBrowser_BeforeNavigate2 would cancel returns BadRequest with no request
	/// made. For error statuses HttpWebRequest.GetResponse throws WebException instead of
	/// returning.
	/// </summary>
	public System.Net.HttpStatusCode testing_navigate(String inURL, bool allowRedirects)
	{
	    if(!this.testing_willOpenExternally(inURL))
	    {
		Uri uri = new Uri(inURL);
		System.Net.HttpWebRequest request = (System.Net.HttpWebRequest) System.Net.WebRequest.Create(inURL);
		request.AllowAutoRedirect = allowRedirects;
		// No write buffering, no keep-alive and no Expect: 100-continue, so each check is one
		// plain request on its own connection.
		request.AllowWriteStreamBuffering = false;
		request.KeepAlive = false;
		request.ServicePoint.Expect100Continue = false;
		request.CookieContainer = new System.Net.CookieContainer();
		// Same cookie name and token that setCookieFromSession gives the browser, scoped to the
		// URL's host.
		request.CookieContainer.Add(
			new System.Net.Cookie("_norvaria_id", SpotAPI.getToken().session, "", uri.Host));
		System.Net.HttpWebResponse response = (System.Net.HttpWebResponse) request.GetResponse();
		// Closing the stream releases the connection; the status code is still readable
		// afterwards.
		response.GetResponseStream().Close();

		return response.StatusCode;
	    } else {
		return System.Net.HttpStatusCode.BadRequest;
	    }
	}

	/// <summary>
	/// Hides the browser and freezes its drawing while the navigation starts. The finally block
	/// shows and unfreezes it even if Navigate throws. BeforeNavigate2 also fires for these calls,
	/// so a URL here only loads if it contains one of the four markers that handler lets through.
	/// </summary>
	public void navigate(String inURL)
	{
	    if (mCurrentArtistLink.InvokeRequired)
	    {
		stringCallback c = new stringCallback(this.navigate);
		this.Invoke(c, new Object[] { inURL });
		return;
	    }
	    mLastNavigateURL = inURL;
	    try
	    {
		IntPtr browserHandle = mBrowser.Handle;
		LockWindowUpdate(browserHandle);
		mBrowser.Hide();
		mBrowser.Navigate(inURL, ref mNull, ref mNull, ref mNull, ref mSessionCookie);
	    }
	    finally
	    {
		mBrowser.Show();
		LockWindowUpdate(IntPtr.Zero);
	    }
	}
	/// <summary>
	/// Null becomes an empty title before marshalling, so the UI thread always gets a string; the
	/// link is clickable only for a non-empty title.
	/// </summary>
	private void setSongTitle(string inTitle)
	{
	    if (null == inTitle)
	    {
		inTitle = "";
	    }
	    if (mCurrentSongLink.InvokeRequired)
	    {
		stringCallback c = new stringCallback(this.setSongTitle);
		this.Invoke(c, new Object[] { inTitle });
		return;
	    }
	    Logger.log("Name: " + inTitle);
	    // Labels treat & as a mnemonic prefix, so doubling keeps it literal: "Simon & Garfunkel"
	    // is set as "Simon && Garfunkel" and shows one ampersand.
	    mCurrentSongLink.Text = inTitle.Replace("&", "&&");
	    if (inTitle.Length > 0) {
		mCurrentSongLink.Enabled = true;
		mCurrentSongLink.LinkBehavior = LinkBehavior.SystemDefault;
	    } else {
		mCurrentSongLink.Enabled = false;
		mCurrentSongLink.LinkBehavior = LinkBehavior.NeverUnderline;
	    }
	}

	/// <summary>
	/// Same handling as setSongTitle, applied to the artist link.
	/// </summary>
	private void setArtist(string inArtist)
	{
	    if (null == inArtist)
	    {
		inArtist = "";
	    }
	    if (mCurrentArtistLink.InvokeRequired)
	    {
		stringCallback c = new stringCallback(this.setArtist);
		this.Invoke(c, new Object[] { inArtist });
		return;
	    }
	    Logger.log("Artist: " + inArtist);
	    mCurrentArtistLink.Text = inArtist.Replace("&", "&&");
	    if (inArtist.Length > 0) {
		mCurrentArtistLink.Enabled = true;
		mCurrentArtistLink.LinkBehavior = LinkBehavior.SystemDefault;
	    } else {
		mCurrentArtistLink.Enabled = false;
		mCurrentArtistLink.LinkBehavior = LinkBehavior.NeverUnderline;
	    }
	}
	private void menuItem3_Click(object sender, System.EventArgs e)
	{
	    // quit the application.
	    Application.Exit();
	}
	/// <summary>
	/// While the record panel is out, the button cancels recording instead. Otherwise an anonymous
	/// user is steered to sign-up, a track with no artist needs confirmation, and then the record
	/// panel slides in.
	/// </summary>
	private void spotButton_Click(object sender, System.EventArgs e)
	{
	    if (this.fRecordPanelVisible) {
		mRecordControl.cancel();
		return;
	    }

	    // if the user is logged out or came from the logged out link, show them the sign up page.
	    if (Configuration.getBool("isAnonymous", false)) {
		Logger.log("Can't record because user isn't logged in.");
		DialogResult result = MessageBox.Show("You aren't currently signed in to NorvaRia. To record a spot, you need to either login or create an account. It's free!\n\nWould you like to sign up now?", "Login required!", MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
		if (result == DialogResult.Yes) {
		    Logger.log("User wants to sign up!");

		    try {
			Process.Start("http://classic.tunecomments.example/user/signup_app");
		    } catch (Exception exception) {
			Logger.log("Warning: exception while starting signup page: " + exception.ToString());
		    }
		    this.logoutShowingMessage("Once you've signed up on our web site, login to NorvaRia here using your new account!");
		} else {
		    Logger.log("User cancels");
		}
		return;
	    }
	    
	    // if iTunes's current song doesn't have an artist, we should yell at them and make them fix it or confirm.
	    if (mITunesWatcher.getCurrentArtist() == null
		    || mITunesWatcher.getCurrentArtist().Equals(""))
	    {
		// Cancel is the default button, so pressing Enter aborts the recording.
		DialogResult result = MessageBox.Show("Your current iTunes track doesn't have an artist! If you record a spot without an artist, nobody will ever hear it!\n\nPlease add the artist name in iTunes, click the \"Spot this Song\" button again, and then record your spot, or click OK to continue without an artist name.", "No artist!", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
		if (result == DialogResult.Cancel)
		{
		    return;
		}
	    }

	    // Settings are saved before recording starts.
	    Configuration.save();
	    // Brought to the front so the sliding panel draws over the browser and status panel it
	    // crosses.
	    mRecordControl.BringToFront();
	    mRecordControl.prepareToShow();
	    this.mPanelmationTimer.Start();
	    // iTunes is paused for recording unless the noPause setting is on; closeRecorder unpauses
	    // it.
	    if (!Configuration.getBool("noPause", false))
	    {
		mITunesWatcher.Pause();
	    }
	}

	/// <summary>
	/// Sets fQuitting before taking the lock, then, holding the form's lock, marks the user logged
	/// out and aborts every registered worker thread.
	/// </summary>
	protected void disposeSelf()
	{
	    fQuitting = true;

	    lock (this)
	    {
		LoginModel.setLoggedOut(true);
		IDictionaryEnumerator en = workerThreads.GetEnumerator();
		while (en.MoveNext())
		{
		    Logger.log("Aborting a download thread!");
		    ((Thread) en.Key).Abort();
		}
	    }
	}


	/// <summary>
	/// Only http and https links are handed to the shell; anything else, null included, is logged
	/// and ignored.
	/// </summary>
	private void currentSongLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
	    if (isWebUrl(mCurrentSongLinkURL)) {
		Process.Start(mCurrentSongLinkURL);
	    } else {
		Logger.log("Not opening non-web song link: " + mCurrentSongLinkURL);
	    }
	}

	private void currentArtistLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
	    if (isWebUrl(mCurrentArtistLinkURL)) {
		Process.Start(mCurrentArtistLinkURL);
	    } else {
		Logger.log("Not opening non-web artist link: " + mCurrentArtistLinkURL);
	    }
	}

	private static bool isWebUrl(string inURL)
	{
	    Uri uri;
	    if (null == inURL || !Uri.TryCreate(inURL, UriKind.Absolute, out uri)) {
		return false;
	    }
	    return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
	}

	private void mBrowser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
	{
	    
	}

	/// <summary>
	/// With playSpotsInITunes set, iTunes also skips to its next track before the watcher stops
	/// playback.
	/// </summary>
	private void mStopSpotButton_Click(object sender, System.EventArgs e)
	{
	    if (Configuration.getBool("playSpotsInITunes", false)) {
		iTunesLib.IiTunes tunes = ITunesAPI.getTunes();
		tunes.NextTrack();
	    }
	    ITunesWatcher.instance().stopPlaying();
	}

	protected override void Dispose( bool disposing )
	{
	    if( disposing )
	    {
		if(components != null)
		{
		    components.Dispose();
		}
	    }
		
	    base.Dispose( disposing );
	}

	/// <summary>
	/// Designer-built control tree: the form holds mControlsPanel, which starts with mSpotPanel.
	/// That panel holds the browser, the iTunes status panel, the record control and the bottom
	/// buttons. The 10 ms timer drives the record-panel slide, and the browser's BeforeNavigate2
	/// and NavigateComplete2 events are hooked here.
	/// </summary>
	private void InitializeComponent()
	{
	    this.components = new System.ComponentModel.Container();
	    System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
	    this.mBrowser = new AxSHDocVw.AxWebBrowser();
	    this.mITunesStatusPanel = new System.Windows.Forms.Panel();
	    this.mCurrentArtistLink = new System.Windows.Forms.LinkLabel();
	    this.mCurrentSongLink = new System.Windows.Forms.LinkLabel();
	    this.mCurrentArtistLinkLabel = new System.Windows.Forms.Label();
	    this.mCurrentSongLinkLabel = new System.Windows.Forms.Label();
	    this.mSpotButton = new System.Windows.Forms.Button();
	    this.mPanelmationTimer = new System.Windows.Forms.Timer(this.components);
	    this.mStopSpotButton = new System.Windows.Forms.Button();
	    this.mMinimizeButton = new System.Windows.Forms.Button();
	    this.mCloseButton = new System.Windows.Forms.Button();
	    this.versionLabel = new System.Windows.Forms.Label();
	    this.nonDefaultServerLabel = new System.Windows.Forms.Label();
	    this.mSpotPanel = new System.Windows.Forms.Panel();
	    this.mLogoutButton = new System.Windows.Forms.Button();
	    this.mSettingsButton = new System.Windows.Forms.Button();
	    this.mFeedbackButton = new System.Windows.Forms.Button();
	    this.mRecordControl = new RecordControl();
	    this.mControlsPanel = new System.Windows.Forms.Panel();
	    this.mPodButton = new System.Windows.Forms.Button();
	    this.mLiveButton = new System.Windows.Forms.Button();
	    this.mNotifyContextMenu = new System.Windows.Forms.ContextMenu();
	    this.mRestoreItem = new System.Windows.Forms.MenuItem();
	    this.mCloseItem = new System.Windows.Forms.MenuItem();
	    this.mNotifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
	    ((System.ComponentModel.ISupportInitialize)(this.mBrowser)).BeginInit();
	    this.mITunesStatusPanel.SuspendLayout();
	    this.mSpotPanel.SuspendLayout();
	    this.mControlsPanel.SuspendLayout();
	    this.SuspendLayout();
	    // 
	    // mBrowser
	    // 
	    this.mBrowser.ContainingControl = this;
	    this.mBrowser.Enabled = true;
	    this.mBrowser.Location = new System.Drawing.Point(10, 101);
	    this.mBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mBrowser.OcxState")));
	    this.mBrowser.Size = new System.Drawing.Size(344, 244);
	    this.mBrowser.TabIndex = 5;
	    this.mBrowser.Enter += new System.EventHandler(this.mBrowser_Enter);
	    this.mBrowser.NavigateComplete2 += new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(this.mBrowser_NavigateComplete2);
	    this.mBrowser.BeforeNavigate2 += new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(this.mBrowser_BeforeNavigate2);
	    // 
	    // mITunesStatusPanel
	    // 
	    this.mITunesStatusPanel.BackColor = System.Drawing.Color.LightSteelBlue;
	    this.mITunesStatusPanel.Controls.Add(this.mCurrentArtistLink);
	    this.mITunesStatusPanel.Controls.Add(this.mCurrentSongLink);
	    this.mITunesStatusPanel.Controls.Add(this.mCurrentArtistLinkLabel);
	    this.mITunesStatusPanel.Controls.Add(this.mCurrentSongLinkLabel);
	    this.mITunesStatusPanel.Location = new System.Drawing.Point(104, 16);
	    this.mITunesStatusPanel.Name = "mITunesStatusPanel";
	    this.mITunesStatusPanel.Size = new System.Drawing.Size(251, 72);
	    this.mITunesStatusPanel.TabIndex = 7;
	    this.mITunesStatusPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseMove);
	    this.mITunesStatusPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseDown);
	    // 
	    // mCurrentArtistLink
	    // 
	    this.mCurrentArtistLink.Enabled = false;
	    this.mCurrentArtistLink.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((byte)(0)));
	    this.mCurrentArtistLink.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
	    this.mCurrentArtistLink.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(49)), ((System.Byte)(101)), ((System.Byte)(181)));
	    this.mCurrentArtistLink.Location = new System.Drawing.Point(88, 37);
	    this.mCurrentArtistLink.Name = "mCurrentArtistLink";
	    this.mCurrentArtistLink.Size = new System.Drawing.Size(157, 28);
	    this.mCurrentArtistLink.TabIndex = 3;
	    this.mCurrentArtistLink.TabStop = true;
	    this.mCurrentArtistLink.Text = "No Song Playing";
	    this.mCurrentArtistLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.currentArtistLabel_LinkClicked);
	    // 
	    // mCurrentSongLink
	    // 
	    this.mCurrentSongLink.Enabled = false;
	    this.mCurrentSongLink.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((byte)(0)));
	    this.mCurrentSongLink.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
	    this.mCurrentSongLink.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(49)), ((System.Byte)(101)), ((System.Byte)(181)));
	    this.mCurrentSongLink.Location = new System.Drawing.Point(88, 5);
	    this.mCurrentSongLink.Name = "mCurrentSongLink";
	    this.mCurrentSongLink.Size = new System.Drawing.Size(157, 28);
	    this.mCurrentSongLink.TabIndex = 2;
	    this.mCurrentSongLink.TabStop = true;
	    this.mCurrentSongLink.Text = "No Song Playing";
	    this.mCurrentSongLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.currentSongLabel_LinkClicked);
	    // 
	    // mCurrentArtistLinkLabel
	    // 
	    this.mCurrentArtistLinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((byte)(0)));
	    this.mCurrentArtistLinkLabel.Location = new System.Drawing.Point(0, 32);
	    this.mCurrentArtistLinkLabel.Name = "mCurrentArtistLinkLabel";
	    this.mCurrentArtistLinkLabel.Size = new System.Drawing.Size(80, 23);
	    this.mCurrentArtistLinkLabel.TabIndex = 1;
	    this.mCurrentArtistLinkLabel.Text = "Current Artist:";
	    this.mCurrentArtistLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	    this.mCurrentArtistLinkLabel.Click += new System.EventHandler(this.mCurrentArtistLinkLabel_Click);
	    // 
	    // mCurrentSongLinkLabel
	    // 
	    this.mCurrentSongLinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((byte)(0)));
	    this.mCurrentSongLinkLabel.Location = new System.Drawing.Point(0, 0);
	    this.mCurrentSongLinkLabel.Name = "mCurrentSongLinkLabel";
	    this.mCurrentSongLinkLabel.Size = new System.Drawing.Size(80, 23);
	    this.mCurrentSongLinkLabel.TabIndex = 0;
	    this.mCurrentSongLinkLabel.Text = "Current Song:";
	    this.mCurrentSongLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	    this.mCurrentSongLinkLabel.Click += new System.EventHandler(this.mCurrentSongLinkLabel_Click);
	    // 
	    // mSpotButton
	    // 
	    this.mSpotButton.BackColor = System.Drawing.Color.White;
	    this.mSpotButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("mSpotButton.BackgroundImage")));
	    this.mSpotButton.Enabled = false;
	    this.mSpotButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((byte)(0)));
	    this.mSpotButton.Image = ((System.Drawing.Image)(resources.GetObject("mSpotButton.Image")));
	    this.mSpotButton.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
	    this.mSpotButton.Location = new System.Drawing.Point(8, 16);
	    this.mSpotButton.Name = "mSpotButton";
	    this.mSpotButton.Size = new System.Drawing.Size(88, 72);
	    this.mSpotButton.TabIndex = 8;
	    this.mSpotButton.Text = "Spot this song!";
	    this.mSpotButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
	    this.mSpotButton.Click += new System.EventHandler(this.spotButton_Click);
	    // 
	    // mPanelmationTimer
	    // 
	    this.mPanelmationTimer.Interval = 10;
	    this.mPanelmationTimer.Tick += new System.EventHandler(this.mPanelmationTimer_Tick);
	    // 
	    // mStopSpotButton
	    // 
	    this.mStopSpotButton.BackColor = System.Drawing.Color.White;
	    this.mStopSpotButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("mStopSpotButton.BackgroundImage")));
	    this.mStopSpotButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((byte)(0)));
	    this.mStopSpotButton.Image = ((System.Drawing.Image)(resources.GetObject("mStopSpotButton.Image")));
	    this.mStopSpotButton.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
	    this.mStopSpotButton.Location = new System.Drawing.Point(8, 16);
	    this.mStopSpotButton.Name = "mStopSpotButton";
	    this.mStopSpotButton.Size = new System.Drawing.Size(88, 72);
	    this.mStopSpotButton.TabIndex = 8;
	    this.mStopSpotButton.Text = "Skip this spot";
	    this.mStopSpotButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
	    this.mStopSpotButton.Visible = false;
	    this.mStopSpotButton.Click += new System.EventHandler(this.mStopSpotButton_Click);
	    // 
	    // mMinimizeButton
	    // 
	    this.mMinimizeButton.BackColor = System.Drawing.Color.Transparent;
	    this.mMinimizeButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("mMinimizeButton.BackgroundImage")));
	    this.mMinimizeButton.Location = new System.Drawing.Point(325, 3);
	    this.mMinimizeButton.Name = "mMinimizeButton";
	    this.mMinimizeButton.Size = new System.Drawing.Size(12, 12);
	    this.mMinimizeButton.TabIndex = 16;
	    this.mMinimizeButton.TabStop = false;
	    this.mMinimizeButton.Click += new System.EventHandler(this.mMinimizeButton_Click);
	    // 
	    // mCloseButton
	    // 
	    this.mCloseButton.BackColor = System.Drawing.Color.Transparent;
	    this.mCloseButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("mCloseButton.BackgroundImage")));
	    this.mCloseButton.Location = new System.Drawing.Point(342, 3);
	    this.mCloseButton.Name = "mCloseButton";
	    this.mCloseButton.Size = new System.Drawing.Size(12, 12);
	    this.mCloseButton.TabIndex = 17;
	    this.mCloseButton.TabStop = false;
	    this.mCloseButton.Click += new System.EventHandler(this.mCloseButton_Click);
	    // 
	    // versionLabel
	    // 
	    this.versionLabel.BackColor = System.Drawing.Color.Transparent;
	    this.versionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((byte)(0)));
	    this.versionLabel.Location = new System.Drawing.Point(80, 7);
	    this.versionLabel.Name = "versionLabel";
	    this.versionLabel.Size = new System.Drawing.Size(40, 9);
	    this.versionLabel.TabIndex = 18;
	    this.versionLabel.Text = "1.0";
	    this.versionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	    this.versionLabel.Click += new System.EventHandler(this.versionLabel_Click);
	    this.versionLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseMove);
	    this.versionLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.versionLabel_MouseDown);
	    // 
	    // nonDefaultServerLabel
	    // 
	    this.nonDefaultServerLabel.BackColor = System.Drawing.Color.Transparent;
	    this.nonDefaultServerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
	    this.nonDefaultServerLabel.ForeColor = System.Drawing.Color.Red;
	    this.nonDefaultServerLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
	    this.nonDefaultServerLabel.Location = new System.Drawing.Point(136, 8);
	    this.nonDefaultServerLabel.Name = "nonDefaultServerLabel";
	    this.nonDefaultServerLabel.Size = new System.Drawing.Size(184, 8);
	    this.nonDefaultServerLabel.TabIndex = 19;
	    this.nonDefaultServerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	    this.nonDefaultServerLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseMove);
	    this.nonDefaultServerLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.nonDefaultServerLabel_MouseDown);
	    // 
	    // mSpotPanel
	    // 
	    this.mSpotPanel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(49)), ((System.Byte)(101)), ((System.Byte)(181)));
	    this.mSpotPanel.Controls.Add(this.mLogoutButton);
	    this.mSpotPanel.Controls.Add(this.mSettingsButton);
	    this.mSpotPanel.Controls.Add(this.mFeedbackButton);
	    this.mSpotPanel.Controls.Add(this.mRecordControl);
	    this.mSpotPanel.Controls.Add(this.mITunesStatusPanel);
	    this.mSpotPanel.Controls.Add(this.mBrowser);
	    this.mSpotPanel.Controls.Add(this.mSpotButton);
	    this.mSpotPanel.Controls.Add(this.mStopSpotButton);
	    this.mSpotPanel.Location = new System.Drawing.Point(-5, -8);
	    this.mSpotPanel.Name = "mSpotPanel";
	    this.mSpotPanel.Size = new System.Drawing.Size(360, 392);
	    this.mSpotPanel.TabIndex = 20;
	    this.mSpotPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
	    // 
	    // mLogoutButton
	    // 
	    this.mLogoutButton.BackColor = System.Drawing.SystemColors.Control;
	    this.mLogoutButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((byte)(0)));
	    this.mLogoutButton.Image = ((System.Drawing.Image)(resources.GetObject("mLogoutButton.Image")));
	    this.mLogoutButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
	    this.mLogoutButton.Location = new System.Drawing.Point(272, 360);
	    this.mLogoutButton.Name = "mLogoutButton";
	    this.mLogoutButton.Size = new System.Drawing.Size(80, 23);
	    this.mLogoutButton.TabIndex = 18;
	    this.mLogoutButton.Text = "Logout...";
	    this.mLogoutButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	    this.mLogoutButton.Click += new System.EventHandler(this.mLogoutButton_Click);
	    // 
	    // mSettingsButton
	    // 
	    this.mSettingsButton.BackColor = System.Drawing.SystemColors.Control;
	    this.mSettingsButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((byte)(0)));
	    this.mSettingsButton.Image = ((System.Drawing.Image)(resources.GetObject("mSettingsButton.Image")));
	    this.mSettingsButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
	    this.mSettingsButton.Location = new System.Drawing.Point(16, 360);
	    this.mSettingsButton.Name = "mSettingsButton";
	    this.mSettingsButton.Size = new System.Drawing.Size(80, 23);
	    this.mSettingsButton.TabIndex = 17;
	    this.mSettingsButton.Text = "Settings...";
	    this.mSettingsButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	    this.mSettingsButton.Click += new System.EventHandler(this.mSettingsButton_Click);
	    // 
	    // mFeedbackButton
	    // 
	    this.mFeedbackButton.BackColor = System.Drawing.SystemColors.Control;
	    this.mFeedbackButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((byte)(0)));
	    this.mFeedbackButton.Image = ((System.Drawing.Image)(resources.GetObject("mFeedbackButton.Image")));
	    this.mFeedbackButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
	    this.mFeedbackButton.Location = new System.Drawing.Point(140, 360);
	    this.mFeedbackButton.Name = "mFeedbackButton";
	    this.mFeedbackButton.Size = new System.Drawing.Size(88, 23);
	    this.mFeedbackButton.TabIndex = 16;
	    this.mFeedbackButton.Text = "Feedback...";
	    this.mFeedbackButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	    this.mFeedbackButton.Click += new System.EventHandler(this.mFeedbackButton_Click);
	    // 
	    // mRecordControl
	    // 
	    this.mRecordControl.BackColor = System.Drawing.Color.LightSteelBlue;
	    this.mRecordControl.Location = new System.Drawing.Point(0, 96);
	    this.mRecordControl.Name = "mRecordControl";
	    this.mRecordControl.Size = new System.Drawing.Size(368, 136);
	    this.mRecordControl.TabIndex = 14;
	    // 
	    // mControlsPanel
	    // 
	    this.mControlsPanel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(49)), ((System.Byte)(101)), ((System.Byte)(181)));
	    this.mControlsPanel.Controls.Add(this.mSpotPanel);
	    this.mControlsPanel.Location = new System.Drawing.Point(5, 23);
	    this.mControlsPanel.Name = "mControlsPanel";
	    this.mControlsPanel.Size = new System.Drawing.Size(355, 383);
	    this.mControlsPanel.TabIndex = 21;
	    // 
	    // mPodButton
	    // 
	    this.mPodButton.Image = ((System.Drawing.Image)(resources.GetObject("mPodButton.Image")));
	    this.mPodButton.Location = new System.Drawing.Point(296, 0);
	    this.mPodButton.Name = "mPodButton";
	    this.mPodButton.Size = new System.Drawing.Size(24, 18);
	    this.mPodButton.TabIndex = 22;
	    this.mPodButton.Visible = false;
	    this.mPodButton.Click += new System.EventHandler(this.mPodButton_Click);
	    // 
	    // mLiveButton
	    // 
	    this.mLiveButton.BackColor = System.Drawing.Color.DarkGray;
	    this.mLiveButton.Image = ((System.Drawing.Image)(resources.GetObject("mLiveButton.Image")));
	    this.mLiveButton.Location = new System.Drawing.Point(272, 0);
	    this.mLiveButton.Name = "mLiveButton";
	    this.mLiveButton.Size = new System.Drawing.Size(24, 18);
	    this.mLiveButton.TabIndex = 23;
	    this.mLiveButton.Visible = false;
	    this.mLiveButton.Click += new System.EventHandler(this.mLiveButton_Click);
	    // 
	    // mNotifyContextMenu
	    // 
	    this.mNotifyContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
												this.mRestoreItem,
												this.mCloseItem});
	    // 
	    // mRestoreItem
	    // 
	    this.mRestoreItem.Index = 0;
	    this.mRestoreItem.Text = "Restore";
	    this.mRestoreItem.Click += new System.EventHandler(this.mNotifyIcon_DoubleClick);
	    // 
	    // mCloseItem
	    // 
	    this.mCloseItem.Index = 1;
	    this.mCloseItem.Text = "Close";
	    this.mCloseItem.Click += new System.EventHandler(this.mCloseItem_Click);
	    // 
	    // mNotifyIcon
	    // 
	    this.mNotifyIcon.ContextMenu = this.mNotifyContextMenu;
	    this.mNotifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("mNotifyIcon.Icon")));
	    this.mNotifyIcon.Text = "NorvaRia";
	    this.mNotifyIcon.Visible = true;
	    this.mNotifyIcon.DoubleClick += new System.EventHandler(this.mNotifyIcon_DoubleClick);
	    // 
	    // MainForm
	    // 
	    this.AutoScale = false;
	    this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
	    this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
	    this.ClientSize = new System.Drawing.Size(365, 410);
	    this.ControlBox = false;
	    this.Controls.Add(this.mLiveButton);
	    this.Controls.Add(this.mPodButton);
	    this.Controls.Add(this.mCloseButton);
	    this.Controls.Add(this.mMinimizeButton);
	    this.Controls.Add(this.nonDefaultServerLabel);
	    this.Controls.Add(this.versionLabel);
	    this.Controls.Add(this.mControlsPanel);
	    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
	    this.MaximumSize = new System.Drawing.Size(365, 410);
	    this.MinimumSize = new System.Drawing.Size(365, 410);
	    this.Name = "MainForm";
	    this.ShowInTaskbar = false;
	    this.Text = "NorvaRia";
	    this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseDown);
	    this.Load += new System.EventHandler(this.MainForm_Load);
	    this.Closed += new System.EventHandler(this.MainForm_Closed);
	    this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseMove);
	    ((System.ComponentModel.ISupportInitialize)(this.mBrowser)).EndInit();
	    this.mITunesStatusPanel.ResumeLayout(false);
	    this.mSpotPanel.ResumeLayout(false);
	    this.mControlsPanel.ResumeLayout(false);
	    this.ResumeLayout(false);

	}

	private void MainForm_Load(object sender, System.EventArgs e)
	{
	
	}

	private void button1_Click(object sender, System.EventArgs e)
	{
	    Application.Exit();
	}

	/// <summary>
	/// While the left button is held the window follows the mouse, and the dock form follows it.
	/// Example: offset (-40,-10) with the mouse at (500,300) puts the window at (460,290).
	/// </summary>
	private void MainForm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
	{
	    if (e.Button == MouseButtons.Left)
	    {
		System.Drawing.Point p = Control.MousePosition;
		p.Offset(mMouseOffset.X, mMouseOffset.Y);
		this.Location = p;
		mDummyDockForm.moveTo(p);
	    }
	}

	private void mShowPanelButton_Click(object sender, System.EventArgs e)
	{
	    mPanelmationTimer.Start();
	}

	/// <summary>
	/// Slides the panel in by 10 px per tick and out by 20 px per tick, snapping to the exact end
	/// position when within one step. Sliding in from -368: after 36 ticks X is -8; -8+10 reaches
	/// 0, so X snaps to 0, and the next tick stops and marks the panel visible.
	/// </summary>
	private void mPanelmationTimer_Tick(object sender, System.EventArgs e)
	{
	    if (!fRecordPanelVisible) {
		// record panel is hidden or showing, so show it or keep showing it.
		if (mRecordControl.Location.X >= 0) {
		    // if we're all the way out, stop moving and finish
		    mPanelmationTimer.Stop();
		    // The Logout, Feedback and Settings buttons stay disabled while the panel is out; the
		    // slide-out branch re-enables them.
		    fRecordPanelVisible = true;
		    // else if we're just about out, stop just at the end.
		} else if (mRecordControl.Location.X + 10 >= 0) {
		    mRecordControl.Location = new Point(0, mRecordControl.Location.Y);
		    // else if we're not quite ready, keep moving.
		} else {
		    // we're still moving.
		    mLogoutButton.Enabled = false;
		    mFeedbackButton.Enabled = false;
		    mSettingsButton.Enabled = false;
		    mRecordControl.Location = new Point(mRecordControl.Location.X + 10, mRecordControl.Location.Y);
		}

	    } else {
		// record panel is visible or hiding, so hide it or keep hiding it.
		if (mRecordControl.Location.X + mRecordControl.Width <= 0) {
		    // if we're all the way in, stop moving and finish
		    mPanelmationTimer.Stop();
		    mLogoutButton.Enabled = true;
		    mFeedbackButton.Enabled = true;
		    mSettingsButton.Enabled = true;
		    fRecordPanelVisible = false;
		    // else if we're just about in, stop just at the end.
		} else if (mRecordControl.Location.X + mRecordControl.Width - 20 < 0) {
		    // Sliding out from 0 in 20 px steps reaches -360; -360+368-20 is negative, so X snaps
		    // to -368, and the next tick stops.
		    mRecordControl.Location = new Point(-mRecordControl.Width, mRecordControl.Location.Y);
		    // else if we're not quite ready, keep moving.
		} else {
		    // we're still moving.
		    mRecordControl.Location = new Point(mRecordControl.Location.X - 20, mRecordControl.Location.Y);
		}
	    }
	}

	/// <summary>
	/// Runs the navigation filter with sender "testing", so it decides without launching anything;
	/// true means the browser would not load the URL. It still overwrites mBrowserURL.
	/// </summary>
	public bool testing_willOpenExternally(string inURL)
	{
	    Uri uri = new Uri(inURL);
	    AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e = new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event(
		    null, uri, null, null, null, null, false);
	    mBrowser_BeforeNavigate2("testing", e);

	    return e.cancel;
	}

	/// <summary>
	/// A URL containing "client=1", "show_client", "landing" or "javascript" anywhere loads in the
	/// browser. Every other navigation is cancelled and, unless this is a test, either runs a
	/// marniscript command or opens in the shell browser.
	/// </summary>
	private void mBrowser_BeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
	{
	    if (e.uRL.ToString().IndexOf("client=1") != -1
		    || e.uRL.ToString().IndexOf("show_client") != -1
		    || e.uRL.ToString().IndexOf("landing") != -1
		    || e.uRL.ToString().IndexOf("javascript") != -1)
	    {
		return;
	    }
	    // Recorded for every navigation that reaches the cancel below.
	    mBrowserURL = e.uRL.ToString();
	    // A null sender counts as a real navigation; only the "testing" sender skips the side
	    // effects.
	    if (null == sender || !sender.ToString().Equals("testing")) {
		// check for periphery scripts
		if (e.uRL.ToString().StartsWith("marniscript:")) {
		    // Example: "marniscript:signup" yields "signup".
		    String script = e.uRL.ToString().Substring("marniscript:".Length);
		    if (script.Equals("login")) {
			Logger.log("Received marniscript login command");
			this.logoutShowingMessage("");
		    } else if (script.Equals("signup")) {
			Logger.log("Received marniscript signup command");
			this.logoutShowingMessage("Once you've signed up on our web site, login to NorvaRia here using your new account!");
			try {
			    Process.Start("http://classic.tunecomments.example/user/signup_app");
			} catch (Exception ) {
			    Logger.log("warning: caught exception going to signup page");
			    // no-op: this really isn't the end of the world.
			}
		    } else {
			Logger.log("Unknown marniscript command: " + script);
		    }
		} else if (isWebUrl(mBrowserURL)) {
		    Process.Start(mBrowserURL);
		} else {
		    Logger.log("Not opening non-web URL externally: " + mBrowserURL);
		}
	    }
	    // Set on every path that reaches here, including marniscript commands and refused non-web
	    // URLs.
	    e.cancel = true;
	}
	/// <summary>
	/// The buttons are created on the form's thread, so this tells callers whether they must
	/// marshal to it.
	/// </summary>
	public bool invokeRequired()
	{
	    return this.mFeedbackButton.InvokeRequired;
	}

	/// <summary>
	/// Prepares the record control to hide, unpauses iTunes and starts the timer; with
	/// fRecordPanelVisible true, the ticks slide the panel out.
	/// </summary>
	public void closeRecorder()
	{
	    if (this.mFeedbackButton.InvokeRequired)
	    {
		simpleCallback c = new simpleCallback(closeRecorder);
		Invoke(c);
		return;
	    }

	    mRecordControl.prepareToHide();
	    ITunesAPI.Unpause();
	    mPanelmationTimer.Start();
	}

	private void mQuitLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
	{
	    this.Close();
	}

	/// <summary>
	/// Stops worker threads before exiting; MainForm_Closed does the same when the form is closed
	/// another way.
	/// </summary>
	private void mCloseButton_Click(object sender, System.EventArgs e)
	{
	    disposeSelf();		    // delete our children
	    Application.Exit();
	}

	private void mMinimizeButton_Click(object sender, System.EventArgs e)
	{
	    this.minimize();
	}

	private void MainForm_Closed(object sender, System.EventArgs e)
	{
	    disposeSelf();		    // delete our children
	    Application.Exit();
	}

	/// <summary>
	/// The name is always shown, but the link is clickable only when the name is non-empty and a
	/// URL is given; the URL is stored either way.
	/// </summary>
	public void setCurrentSongNameAndLink(string inName, string inURL)
	{
	    if (mCurrentSongLink.InvokeRequired)
	    {
		twoStringCallback c = new twoStringCallback(this.setCurrentSongNameAndLink);
		this.Invoke(c, new Object[] { inName, inURL });
		return;
	    }
	    mCurrentSongLink.Text = inName.Replace("&", "&&");

	    if (inName.Length > 0 && null != inURL) {
		mCurrentSongLink.Enabled = true;
		mCurrentSongLink.LinkBehavior = LinkBehavior.SystemDefault;
	    } else {
		mCurrentSongLink.Enabled = false;
		mCurrentSongLink.LinkBehavior = LinkBehavior.NeverUnderline;
	    }
	    mCurrentSongLinkURL = inURL;
	}

	/// <summary>
	/// Same rule as setCurrentSongNameAndLink, applied to the artist link.
	/// </summary>
	public void setCurrentArtistNameAndLink(string inName, string inURL)
	{
	    if (mCurrentArtistLink.InvokeRequired)
	    {
		twoStringCallback c = new twoStringCallback(this.setCurrentArtistNameAndLink);
		this.Invoke(c, new Object[] { inName, inURL });
		return;
	    }
	    mCurrentArtistLink.Text = inName.Replace("&", "&&");
	    if (inName.Length > 0 && null != inURL) {
		mCurrentArtistLink.Enabled = true;
		mCurrentArtistLink.LinkBehavior = LinkBehavior.SystemDefault;
	    } else {
		mCurrentArtistLink.Enabled = false;
		mCurrentArtistLink.LinkBehavior = LinkBehavior.NeverUnderline;
	    }
	    mCurrentArtistLinkURL = inURL;
	}

	public void disableSpotButton()
	{
	    mSpotButton.Enabled = false;
	}

	public void enableSpotButton()
	{
	    mSpotButton.Enabled = true;
	}

	/// <summary>
	/// Switches the status panel to spot mode: spot name and DJ as links, null names shown as
	/// empty, the Skip button in place of the Spot button, and the browser on the spot page.
	/// </summary>
	public void showSpotPanel(String inLastSpotName, String inLastDJName, int inLastSpotID, String inSpotPage, String inSpotLink, String inDJLink)
	{
	    if (mITunesStatusPanel.InvokeRequired)
	    {
		showSpotPanelCallback c = new showSpotPanelCallback(this.showSpotPanel);
		this.Invoke(c, new Object[] {
			inLastSpotName,
			inLastDJName,
			inLastSpotID,
			inSpotPage,
			inSpotLink,
			inDJLink});
		return;
	    }

	    mCurrentSongLinkLabel.Text = "Playing Spot:";
	    mCurrentArtistLinkLabel.Text = "DJ:";
	    mCurrentSongLink.Text = (inLastSpotName ?? "").Replace("&", "&&");
	    mCurrentArtistLink.Text = (inLastDJName ?? "").Replace("&", "&&");
	    mCurrentSongLink.Enabled = true;
	    mCurrentArtistLink.Enabled = true;
	    mCurrentSongLink.LinkBehavior = LinkBehavior.SystemDefault;
	    mCurrentArtistLink.LinkBehavior = LinkBehavior.SystemDefault;
	    mCurrentSongLinkURL = inSpotLink;
	    mCurrentArtistLinkURL = inDJLink;
	    mStopSpotButton.Visible = true;
	    mSpotButton.Visible = false;
	    this.navigate(inSpotPage);
	}

	public DateTime testing_getLastRelogin()
	{
	    return mLastRelogin;
	}

	/// <summary>
	/// Simulates a completed navigation with a null sender so the re-login logic can be exercised.
	/// </summary>
	public void testing_navigateComplete2(String inURL)
	{
	    AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e = new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event(null, inURL);
	    mBrowser_NavigateComplete2(null, e);
	}

	/// <summary>
	/// A URL containing "restart_client" triggers a re-login only if the last attempt was over a
	/// minute ago. Example: after an attempt at time t, a request at t+30s is ignored and one at
	/// t+61s proceeds.
	/// </summary>
	private void mBrowser_NavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e)
	{
	    if (e.uRL.ToString().IndexOf("restart_client") != -1
		&& mLastRelogin.AddMinutes(1).CompareTo(DateTime.Now) < 0)
	    {
		// this URL suggests our session has aged out. let's login again and get a new one.
		Logger.log("Server requested a client restart. Attempting to re-login and use a new session");
		// Updated before relogin, so a failed attempt also waits a minute before the next.
		mLastRelogin = DateTime.Now;		// prevent relogin storms
		if (SpotAPI.relogin()) {
		    fHadToRelogin = true;
		    // The new token must reach the cookie store before the last page is reloaded.
		    this.setCookieFromSession();
		    this.navigate(mLastNavigateURL);
		}
	    }
	}

	public bool testing_hadToRelogin()
	{
	    return fHadToRelogin;
	}

	private void setCookieFromSession()
	{
	    SpotService service = new SpotService();

	    Uri uri = new Uri(service.Url);

	    System.Text.StringBuilder url = new System.Text.StringBuilder();
	    url.Append(uri.Scheme).Append("://").Append(uri.Host);
	    url.Append(":").Append(uri.Port);
	    InternetSetCookie(url.ToString(), "_norvaria_id", SpotAPI.getToken().session);
	    
	}

	/// <summary>
	/// Hides the form rather than changing WindowState, enables Restore in the tray menu and
	/// minimizes the dock form.
	/// </summary>
	public void minimize()
	{
	    this.Visible = false;
	    mRestoreItem.Enabled = true;
	    mDummyDockForm.minimize();
	}

	/// <summary>
	/// Shows the form again and disables Restore, since there is nothing to restore.
	/// </summary>
	public void maximize()
	{	
	    this.Visible = true;
	    mRestoreItem.Enabled = false;
	    this.BringToFront();
	}

	private void mBrowser_Enter(object sender, System.EventArgs e)
	{
	    
	}

	private void mRecordPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
	{
	    
	}

	private void panel1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
	{
	    
	}

	private void versionLabel_Click(object sender, System.EventArgs e)
	{
	    
	}

	private void mRecordingTimer_Tick(object sender, System.EventArgs e)
	{
	    
	}

	private void mCurrentArtistLinkLabel_Click(object sender, System.EventArgs e)
	{
	    
	}

	private void mCurrentSongLinkLabel_Click(object sender, System.EventArgs e)
	{
	    
	}

	private void mTimeElapsedLabel_Click(object sender, System.EventArgs e)
	{
	    
	}

	private void mRightLevel_Click(object sender, System.EventArgs e)
	{
	    
	}

	private void mLeftLevel_Click(object sender, System.EventArgs e)
	{
	    
	}

	private void button1_Click_1(object sender, System.EventArgs e)
	{
	    this.showLoginPanel("");
	}

	public void mFeedbackButton_Click(object sender, System.EventArgs e)
	{
	    new ReportProblemForm().go();
	}

	/// <summary>
	/// Puts the watcher on hold and clears its track before logging out, then shows the login panel
	/// with inMessage.
	/// </summary>
	public void logoutShowingMessage(String inMessage)
	{
	    ITunesWatcher.instance().setIsOnHold(true);
	    ITunesWatcher.instance().clearCurrentTrack();
	    LoginModel.logout();
	    this.showLoginPanel(inMessage);
	}

	public void mLogoutButton_Click(object sender, System.EventArgs e)
	{
	    this.logoutShowingMessage("");
	}

	public void mSettingsButton_Click(object sender, System.EventArgs e)
	{
	    new SettingsForm().go();
	}

	/// <summary>
	/// DarkGray marks the selected mode, so clicking the selected button does nothing. The designer
	/// starts Live as DarkGray, so Live clicks are ignored until Pods has been chosen. Pod mode
	/// swaps in the pod control and holds the watcher.
	/// </summary>
	private void mPodButton_Click(object sender, System.EventArgs e)
	{
	    if (this.mPodButton.BackColor == System.Drawing.Color.DarkGray)
	    {
		return;
	    }
	    this.mPodButton.BackColor = System.Drawing.Color.DarkGray;
	    this.mLiveButton.BackColor = System.Drawing.Color.LightGray;

	    mControlsPanel.Controls.Clear();
	    mControlsPanel.Controls.Add(podControl);
	    this.podControl.Focus();
	    podControl.activate();
	    this.ActiveControl = podControl;
	    ITunesWatcher.instance().setIsOnHold(true);
	}

	/// <summary>
	/// Returns to the spot panel and takes the watcher off hold.
	/// </summary>
	private void mLiveButton_Click(object sender, System.EventArgs e)
	{
	    if (this.mLiveButton.BackColor == System.Drawing.Color.DarkGray)
	    {
		return;
	    }
	    this.mLiveButton.BackColor = System.Drawing.Color.DarkGray;
	    this.mPodButton.BackColor = System.Drawing.Color.LightGray;

	    mControlsPanel.Controls.Clear();
	    mControlsPanel.Controls.Add(mSpotPanel);
	    this.ActiveControl = mSpotPanel;
	    ITunesWatcher.instance().setIsOnHold(false);
	}

	/// <summary>
	/// Also the Restore menu handler: shows and activates the form, and maximize then disables
	/// Restore.
	/// </summary>
	private void mNotifyIcon_DoubleClick(object sender, System.EventArgs e)
	{
	    this.Visible = true;
	    this.WindowState = FormWindowState.Normal;
	    this.Activate();
	    this.BringToFront();
	    this.maximize();
	}

	private void MainForm_Resize(object sender, System.EventArgs e)
	{
	}

	/// <summary>
	/// Close raises Closed, which runs MainForm_Closed and so disposeSelf.
	/// </summary>
	private void mCloseItem_Click(object sender, System.EventArgs e)
	{
	    this.Close();
	}
    }
}
