// Stand-in for the Internet Explorer browser control (a renderer that is not rebuilt here), with
// only what the program uses. Navigate asks BeforeNavigate2 first and stops when it is
// cancelled, fetches the page with the cookie that InternetSetCookie stored for its address,
// follows redirects, shows the address and the page's text, and raises NavigateComplete2 with the
// address it ended on. OcxState is kept but not used.
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);
	public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object sender, DWebBrowserEvents2_NavigateComplete2Event e);

	public class DWebBrowserEvents2_BeforeNavigate2Event
	{
		public object pDisp;
		public object uRL;
		public object flags;
		public object targetFrameName;
		public object postData;
		public object headers;
		public bool cancel;

		public DWebBrowserEvents2_BeforeNavigate2Event(object pDisp, object uRL, object flags, object targetFrameName, object postData, object headers, bool cancel)
		{
			this.pDisp = pDisp;
			this.uRL = uRL;
			this.flags = flags;
			this.targetFrameName = targetFrameName;
			this.postData = postData;
			this.headers = headers;
			this.cancel = cancel;
		}
	}

	public class DWebBrowserEvents2_NavigateComplete2Event
	{
		public object pDisp;
		public object uRL;

		public DWebBrowserEvents2_NavigateComplete2Event(object pDisp, object uRL)
		{
			this.pDisp = pDisp;
			this.uRL = uRL;
		}
	}

	public class AxWebBrowser : Control, ISupportInitialize
	{
		[DllImport("wininet.dll", CharSet = CharSet.Auto, EntryPoint = "InternetGetCookie")]
		private static extern bool InternetGetCookie(string lpszUrlName, string lpszCookieName, StringBuilder lpszCookieData, ref int lpdwSize);

		private Label mPage = new Label();

		public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
		public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;

		public AxWebBrowser()
		{
			mPage.BackColor = System.Drawing.Color.White;
			mPage.UseMnemonic = false;
			mPage.Dock = DockStyle.Fill;
			Controls.Add(mPage);
		}

		public Control ContainingControl { get; set; }
		public AxHost.State OcxState { get; set; }

		/// <summary>
		/// What the browser shows: the address, then the page's text.
		/// </summary>
		public string PageText
		{
			get { return mPage.Text; }
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary>
		/// Unlike the real control, which navigates asynchronously and raises NavigateComplete2
		/// later, this stub fetches the page and raises NavigateComplete2 before Navigate returns.
		/// Flags, TargetFrameName, PostData and Headers reach only BeforeNavigate2, so the request
		/// always goes out as a plain GET with no extra headers, where the real browser would post
		/// the data.
		/// </summary>
		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			DWebBrowserEvents2_BeforeNavigate2Event before = new DWebBrowserEvents2_BeforeNavigate2Event(this, URL, Flags, TargetFrameName, PostData, Headers, false);
			if (BeforeNavigate2 != null)
			{
				BeforeNavigate2(this, before);
			}
			if (before.cancel)
			{
				return;
			}
			string address = URL;
			string text;
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URL);
				request.CookieContainer = new CookieContainer();
				request.CookieContainer.SetCookies(request.RequestUri, cookieFor(URL));
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				{
					address = response.ResponseUri.ToString();
					text = reader.ReadToEnd();
				}
			}
			catch (WebException e)
			{
				text = e.Message;
			}
			text = Regex.Replace(Regex.Replace(text, "<[^>]*>", " "), "[ \t]*\n\\s*", "\r\n").Trim();
			mPage.Text = address + "\r\n\r\n" + WebUtility.HtmlDecode(text);
			if (NavigateComplete2 != null)
			{
				NavigateComplete2(this, new DWebBrowserEvents2_NavigateComplete2Event(this, address));
			}
		}

		private static string cookieFor(string inURL)
		{
			Uri uri = new Uri(inURL);
			StringBuilder cookie = new StringBuilder(4096);
			int size = cookie.Capacity;
			if (!InternetGetCookie(uri.Scheme + "://" + uri.Host + ":" + uri.Port, null, cookie, ref size))
			{
				return "";
			}
			return cookie.ToString().Replace("; ", ",");
		}
	}
}
