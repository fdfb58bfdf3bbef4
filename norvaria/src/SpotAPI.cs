/*
 * A static client for the spot web service. It keeps the username, password, session token and
 * start URL in static fields shared by every call, and creates a fresh SpotService per call. Login
 * or a token verification sets the token that the other calls send. SpotPlaylist and NowPlaying
 * retry once through relogin when the server answers "login required". uploadSpot reads the
 * recorded temp mp3, starts an asynchronous upload, and doneUpload finishes it and runs the stored
 * callback.
 */
using System;
using System.Net;
using System.Xml.Serialization;
using System.IO;
using System.Web.Services;
using System.Web.Services.Protocols;
using Microsoft.Win32;

using iTunesLib;

namespace norvaria
{
	//=============================================================================
	public class SpotAPI
	{
		/// <summary>
		/// Kept in memory after Login so relogin can repeat the login; Logout clears them.
		/// </summary>
		static private String sUsername = null;
		static private String sPassword = null;
		/// <summary>
		/// Set by Login, including to a failure token with id -1, and by verifyLoginToken.
		/// </summary>
		static private NorvaRia.UserToken sToken = null;
		static private String sStartURL = null;
		
		/// <summary>
		/// Only one callback is held, so a second upload replaces the callback of one still in
		/// flight.
		/// </summary>
		static private doneUploadCallback sUploadCallback = null;

		public delegate void doneUploadCallback();
		
		//=============================================================================
		//
		// Server Communications API, NORVARIA API v1.0
		//
		//=============================================================================
		
		public static String getStartURL()
		{
			// Null until a login or token verification succeeds.
			return sStartURL;
		}
		
		/// <summary>
		/// Tries to relogin using the saved username/password, after which it 
		/// also gets the start url
		/// </summary>
		public static bool relogin()
		{
			// Saved credentials take priority over the token. With neither available, relogin
			// returns false.
			if(sUsername != null && sPassword != null)
			{
				NorvaRia.LoginResponse pLogin = Login(sUsername, sPassword);
				// Login signals failure with token id -1 rather than by throwing, for SOAP faults.
				if(pLogin.token.id != -1)
				{
					sToken = pLogin.token;
					sStartURL = pLogin.start_url;
					return true;
				}
			}
			else if(sToken != null)
			{
				NorvaRia.LoginResponse pLogin = verifyLoginToken();
				Logger.log( pLogin == null ? "Relogin returned null" : pLogin.ToString() );
				// verifyLoginToken has already stored the returned token and start URL; null means
				// a WebException was caught.
				if(pLogin == null)
				{
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		///  Gets the stored session token
		/// </summary>
		public static NorvaRia.UserToken getToken()
		{
			return sToken;
		}

		/// <summary>
		/// Verifies that the login token is still valid
		/// </summary>
		public static NorvaRia.LoginResponse verifyLoginToken()
		{
			return verifyLoginToken(ref sToken);
		}

		// overloaded to allow us to stash a new value 
		// (LoginToken is a value type and can't be passed by reference)
		public static NorvaRia.LoginResponse verifyLoginToken(ref NorvaRia.UserToken inToken)
		{
			// Only WebException is mapped to null, so other exceptions, including SOAP faults,
			// reach the caller.
			try
			{
				SpotService Srv = new SpotService();
				NorvaRia.LoginResponse login = Srv.LoginViaToken(inToken);
				Logger.log(login.ToString());
				// The static token is replaced directly as well as through the ref argument.
				sToken = login.token;
				sStartURL = login.start_url;
				return login;
			}
			catch(System.Net.WebException e)
			{
				Logger.log("Caught Exception while verifying user token: " + e.Message);
			}

			return null;
		}
		
		/// <summary>
		/// Logs the user into NorvaRia with the provided username  and password
		/// </summary>
		public static NorvaRia.LoginResponse Login(String inUsername, String inPassword)
		{
			// The credentials are stored before the call, so they stay saved even when this login
			// fails.
			sUsername = inUsername;
			sPassword = inPassword;
			
			try
			{
				SpotService Srv = new SpotService();
				NorvaRia.LoginResponse login = Srv.Login(inUsername, inPassword);
				sToken = login.token;
				sStartURL = login.start_url;
				return login;
			}
			catch(System.Web.Services.Protocols.SoapException)
			{
				// Handle failed logins
				NorvaRia.LoginResponse failLogin = new NorvaRia.LoginResponse();
				failLogin.token = new NorvaRia.UserToken();
				failLogin.token.id = -1;
				sToken = failLogin.token;
				return failLogin;
			}
		}
		
		/// <summary>
		///  Logs the user out of NorvaRia
		/// </summary>
		public static void Logout()
		{
			// Clears local state only, with no server call, and sStartURL is left as it was.
			sPassword = null;
			sUsername = null;
			sToken = null;
		}
		
		/// <summary>
		///	Downloads the spot associated with the given id.
		/// </summary>
		public static DownloadedSpot downloadSpotForID(int inID, bool inToTemp)
		{
			Logger.log("downloadingSpotForID: " + inID + (inToTemp ? " to temp" : " not to temp"));
			// A null response, a result code other than 200, missing spot info, or any exception
			// all yield null.
			try
			{
				SpotService Srv = new SpotService();
				NorvaRia.GetSpotResponse response = Srv.GetSpot(sToken, inID);
				if(response == null){
					return null;
				}
				
				if(response.result.result_code != 200){
					return null;
				}

				if(response.spot_info == null){
					return null;
				}
				
				Logger.log(response.ToString());
				DownloadedSpot spot = new DownloadedSpot(	response.spot_info.spot_audio ,
															 response.spot_info.spot_page ,
															 response.spot_info.spot_title ,
															 response.spot_info.spot_id ,
															 response.spot_info.spot_link ,
															 response.spot_info.dj.name ,
															 response.spot_info.dj.id ,
															 response.spot_info.dj.link ,
															 response.spot_info.spot_flags
														 );
				// The audio is downloaded before the spot is returned.
				spot.download(inToTemp);
				return spot;
			}
			catch(Exception e)
			{
				Logger.log(e.ToString());
			}
			
			return null;
		}
		
		public static NorvaRia.Result PlayedSpot(int spotID)
		{
			Logger.log("sending played spot: " + spotID);
			// Set before the request, so it is true even when the call fails.
			sTestingWasPlayedSpotCalled = true;
			
			SpotService Srv = new SpotService();
			// No catch here, so service and network errors reach the caller.
			return Srv.PlayedSpot(sToken, spotID);
		}
		
		public static NorvaRia.SpotPlaylistResponse SpotPlaylist(NorvaRia.PlaylistInfo playlist)
		{
			SpotService Srv = new SpotService();
			
			// strip playlist info of \0, because iTunes doesn't strip them
			for(int i = 0; i < playlist.songs.Length; i++)
			{
				if(playlist.songs[i].title != null)
					playlist.songs[i].title = playlist.songs[i].title.Replace("\0", "");
				
				if(playlist.songs[i].artist != null)
					playlist.songs[i].artist = playlist.songs[i].artist.Replace("\0", "");
				
				if(playlist.songs[i].genre != null)
					playlist.songs[i].genre = playlist.songs[i].genre.Replace("\0", "");
				
				if(playlist.songs[i].album != null)
					playlist.songs[i].album = playlist.songs[i].album.Replace("\0", "");
			}
			
			try{
				Logger.log("Issuing spot_playlist request");
				NorvaRia.SpotPlaylistResponse p = Srv.SpotPlaylist(sToken, playlist);
				Logger.log("spot_playlist complete");
				return p;
			}
			catch( System.Web.Services.Protocols.SoapException ex)
			{
				// An exact match, ignoring case, against "login required".
				if(ex.Message.ToLower().Equals("login required"))
				{
					Logger.log("Error while calling spot_playlist -- login error?");
					Logger.log(ex.ToString());
					
					// try to relogin once
					if(relogin()){
						return Srv.SpotPlaylist(sToken, playlist);
					}
				}
				// Other SOAP faults, and a failed relogin, rethrow the original fault.
				throw ex;
			}
		}

		/// <summary>
		/// Pings the server about what song is now playing
		/// </summary>
		public static NorvaRia.NowPlayingResponse NowPlaying( iTunesLib.IITTrack myTrack )
		{
			// A null track returns null without contacting the server.
			if(myTrack == null) return null;
			return NowPlaying(myTrack.Name, myTrack.Artist, myTrack.Album, myTrack.Genre, myTrack.Duration, myTrack.Rating);
		}

		public static NorvaRia.NowPlayingResponse NowPlaying(String inName,String inArtist, String inAlbum, String inGenre, int inDuration, int inRating)
		{
			SpotService Srv = new SpotService();
			NorvaRia.SongInfo aSong = new NorvaRia.SongInfo();
			aSong.artist = inArtist;
			// Only the artist turns null into an empty string; the title, album and genre can stay
			// null.
			if(inArtist == null) aSong.artist = "";
			aSong.artist = aSong.artist.Replace("\0", "");
			
			aSong.title = inName;
			if(aSong.title != null){
				aSong.title = aSong.title.Replace("\0", "");
			}
			
			aSong.album = inAlbum;
			if(aSong.album != null){
				aSong.album = aSong.album.Replace("\0", "");
			}
			
			aSong.genre = inGenre;
			if(aSong.genre != null){
				aSong.genre = aSong.genre.Replace("\0", "");
			}
			
			aSong.length_in_sec = inDuration;
			aSong.rating = inRating;
			try{
				Logger.log("Issuing now playing request");
				NorvaRia.NowPlayingResponse p = Srv.NowPlaying(sToken, aSong);
				Logger.log("now playing request complete");
				return p;
			}
			catch( System.Web.Services.Protocols.SoapException ex)
			{
				if(ex.Message.ToLower().Equals("login required"))
				{
					Logger.log("Error while calling NowPlaying -- login error?");
					Logger.log(ex.ToString());
					
					// try to relogin once
					if(relogin()){
						return Srv.NowPlaying(sToken, aSong);
					}
				}
				throw ex;
			}
		}
		
		/// <summary>
		/// Returns true once the request has started, not when it completes; the outcome reaches
		/// doneUpload. A missing temp file throws out of this method.
		/// </summary>
		public static bool uploadSpot(doneUploadCallback inCallback)
		{
			Logger.log("Uploading spot");
			sUploadCallback = inCallback;

			NorvaRia.NewSpot Spot = new NorvaRia.NewSpot();
			Spot.song_info = new NorvaRia.SongInfo();
			Spot.content_type = "audio/mp3";
			Spot.tags = new String[1];
			// In artist mode the spot is titled after the artist with an empty song title.
			// Otherwise it is titled after the track, and the tag records which mode was used.
			if(MainForm.instance().getRecordControl().isArtistRadioChecked() ){
				Spot.song_info.title = "";
				Spot.spot_title="Spot: " +  ITunesWatcher.instance().getCurrentArtist();
				Spot.tags[0] = "artist-contextual";
			} else {
				Spot.song_info.title = ITunesWatcher.instance().getCurrentTrackName();
				Spot.spot_title="Spot: " +  ITunesWatcher.instance().getCurrentTrackName();
				Spot.tags[0] = "song-contextual";
			}
			if(ITunesWatcher.instance().getCurrentArtist() == null){
				Spot.song_info.artist = "";
			} else {
				Spot.song_info.artist = ITunesWatcher.instance().getCurrentArtist();
			}

			FileStream theSpotFile = new FileStream(Path.GetTempPath() + "newspot.mp3", FileMode.Open);
			byte[] mybytes = new byte[theSpotFile.Length];
			theSpotFile.Read( mybytes , 0 ,  (Int32)theSpotFile.Length);
			theSpotFile.Close();
			Spot.audio = mybytes;

			try{
				SpotService Srv = new SpotService();
				// The service is passed as the async state so doneUpload can call EndUploadSpot on
				// the same instance.
				Srv.BeginUploadSpot(sToken, Spot, new AsyncCallback(doneUpload), Srv);
			}
			catch( System.Web.Services.Protocols.SoapException e)
			{
				Logger.log("Exception while uploading: " + e.ToString());
				return false;
			}
			return true;
		}

		public static bool sTestingWasPlayedSpotCalled = false;
		
		/// <summary>
		/// Runs when the asynchronous upload ends. A null result or a code other than 200 is thrown
		/// into the shared catch, which shows an alert.
		/// </summary>
		static private void doneUpload(IAsyncResult ar)
		{
			Logger.log("doneUpload()");
			SpotService Srv = (SpotService)ar.AsyncState;
			try{
				if(Srv == null )
				{
					Logger.log("Upload completed, but service was null");
					return;
				}
				NorvaRia.Result result = Srv.EndUploadSpot(ar);
				if(result == null)
				{
					Logger.log("doneUpload: result was null");
					throw new Exception();
				}
				if(result.result_code != 200)
				{
					Logger.log("doneUpload: Error " + result.result_code + ": " + result.reason);
					throw new Exception();
				}
				Logger.log("doneUpload: success!");
			}
			catch(Exception e)
			{
				Logger.log(e.ToString());
				AlertForm.show("There was an error while uploading your spot. Please check your DJ page to see if the upload was successful.");
			}
			finally
			{
				Logger.log("Done uploading");
				// This finally block also runs after the early return for a null service, so the
				// callback fires on every path.
				if(sUploadCallback != null)
				{
					sUploadCallback();
				}
			}
		}
	}
}
