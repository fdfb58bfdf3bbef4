/*
 * Client proxy for a SOAP RPC web service in the urn:ActionWebService namespace, plus the
 * field-only data classes it sends and receives. Each operation is offered three ways. A blocking
 * call runs Invoke and casts the first element of the result array, and a Begin/End pair wraps
 * BeginInvoke and EndInvoke for asynchronous use. Login and LoginViaToken return a LoginResponse
 * that holds a UserToken, the type most other operations take as their first argument. SoapType
 * maps each data class to the server type of the same name, and the XML serializer reads and
 * writes its public fields by name.
 */
using norvaria;
using norvaria.NorvaRia;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.Xml.Serialization;
namespace norvaria.NorvaRia
{
	/// <summary>
	/// Binding name and namespace have to match the service description; each method's
	/// SoapRpcMethod attribute supplies its SOAPAction and its request and response namespaces.
	/// </summary>
	[WebServiceBinding(Name="ClientV2Binding", Namespace="urn:ActionWebService"), DesignerCategory("code"), DebuggerStepThrough]
	public class ClientService : SoapHttpClientProtocol
	{
		public ClientService()
		{
			// The endpoint is fixed here and repeats Configuration.kDefaultServerLoc instead of
			// reading it; setting Url before a call changes the target.
			this.Url = "https://client-service.example/client/v2/api";
		}
		/// <summary>
		/// The string passed to Invoke must equal the RPC operation name, and SoapElement makes the
		/// reply's value be read from the element named return.
		/// </summary>
		[SoapRpcMethod("/v2/api/CheckVersion", RequestNamespace="urn:ActionWebService", ResponseNamespace="urn:ActionWebService")][return: SoapElement("return")]
		public CheckVersionResponse CheckVersion(string version)
		{
			object[] results = this.Invoke("CheckVersion", new object[]
	{
		version
	});
			// Invoke returns the deserialized reply values with the return value at index 0; a
			// SOAP fault is thrown by Invoke and never reaches this cast.
			return (CheckVersionResponse)results[0];
		}
		/// <summary>
		/// Returns at once. The callback runs when the reply arrives, and asyncState comes back
		/// through the IAsyncResult.
		/// </summary>
		public IAsyncResult BeginCheckVersion(string version, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("CheckVersion", new object[]
	{
		version
	}, callback, asyncState);
		}
		/// <summary>
		/// Takes the IAsyncResult from the matching Begin call, blocks until the call is done and
		/// rethrows any failure it met.
		/// </summary>
		public CheckVersionResponse EndCheckVersion(IAsyncResult asyncResult)
		{
			object[] results = this.EndInvoke(asyncResult);
			return (CheckVersionResponse)results[0];
		}
		/// <summary>
		/// Sends the token with a PlaylistInfo of songs; the reply carries a Result with arrays of
		/// spot ids and songs.
		/// </summary>
		[SoapRpcMethod("/v2/api/SpotPlaylist", RequestNamespace="urn:ActionWebService", ResponseNamespace="urn:ActionWebService")][return: SoapElement("return")]
		public SpotPlaylistResponse SpotPlaylist(UserToken token, PlaylistInfo playlist)
		{
			object[] results = this.Invoke("SpotPlaylist", new object[]
	{
		token,
		playlist
	});
			return (SpotPlaylistResponse)results[0];
		}
		public IAsyncResult BeginSpotPlaylist(UserToken token, PlaylistInfo playlist, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("SpotPlaylist", new object[]
	{
		token,
		playlist
	}, callback, asyncState);
		}
		public SpotPlaylistResponse EndSpotPlaylist(IAsyncResult asyncResult)
		{
			object[] results = this.EndInvoke(asyncResult);
			return (SpotPlaylistResponse)results[0];
		}
		/// <summary>
		/// Takes no arguments, so an empty parameter array is sent and no token is needed.
		/// </summary>
		[SoapRpcMethod("/v2/api/GetFeedbackUrl", RequestNamespace="urn:ActionWebService", ResponseNamespace="urn:ActionWebService")][return: SoapElement("return")]
		public GetFeedbackURLResponse GetFeedbackUrl()
		{
			object[] results = this.Invoke("GetFeedbackUrl", new object[0]);
			return (GetFeedbackURLResponse)results[0];
		}
		public IAsyncResult BeginGetFeedbackUrl(AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("GetFeedbackUrl", new object[0], callback, asyncState);
		}
		public GetFeedbackURLResponse EndGetFeedbackUrl(IAsyncResult asyncResult)
		{
			object[] results = this.EndInvoke(asyncResult);
			return (GetFeedbackURLResponse)results[0];
		}
		/// <summary>
		/// Reports one SongInfo together with the token; the reply holds a Result, two links and a
		/// spot_id.
		/// </summary>
		[SoapRpcMethod("/v2/api/NowPlaying", RequestNamespace="urn:ActionWebService", ResponseNamespace="urn:ActionWebService")][return: SoapElement("return")]
		public NowPlayingResponse NowPlaying(UserToken token, SongInfo song)
		{
			object[] results = this.Invoke("NowPlaying", new object[]
	{
		token,
		song
	});
			return (NowPlayingResponse)results[0];
		}
		public IAsyncResult BeginNowPlaying(UserToken token, SongInfo song, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("NowPlaying", new object[]
	{
		token,
		song
	}, callback, asyncState);
		}
		public NowPlayingResponse EndNowPlaying(IAsyncResult asyncResult)
		{
			object[] results = this.EndInvoke(asyncResult);
			return (NowPlayingResponse)results[0];
		}
		/// <summary>
		/// GetSpot and PlayedSpot share one signature, a token and an int spot id; GetSpot returns
		/// the spot's details, PlayedSpot only a Result.
		/// </summary>
		[SoapRpcMethod("/v2/api/GetSpot", RequestNamespace="urn:ActionWebService", ResponseNamespace="urn:ActionWebService")][return: SoapElement("return")]
		public GetSpotResponse GetSpot(UserToken token, int spot)
		{
			object[] results = this.Invoke("GetSpot", new object[]
	{
		token,
		spot
	});
			return (GetSpotResponse)results[0];
		}
		public IAsyncResult BeginGetSpot(UserToken token, int spot, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("GetSpot", new object[]
	{
		token,
		spot
	}, callback, asyncState);
		}
		public GetSpotResponse EndGetSpot(IAsyncResult asyncResult)
		{
			object[] results = this.EndInvoke(asyncResult);
			return (GetSpotResponse)results[0];
		}
		[SoapRpcMethod("/v2/api/PlayedSpot", RequestNamespace="urn:ActionWebService", ResponseNamespace="urn:ActionWebService")][return: SoapElement("return")]
		public Result PlayedSpot(UserToken token, int spot)
		{
			object[] results = this.Invoke("PlayedSpot", new object[]
	{
		token,
		spot
	});
			return (Result)results[0];
		}
		public IAsyncResult BeginPlayedSpot(UserToken token, int spot, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("PlayedSpot", new object[]
	{
		token,
		spot
	}, callback, asyncState);
		}
		public Result EndPlayedSpot(IAsyncResult asyncResult)
		{
			object[] results = this.EndInvoke(asyncResult);
			return (Result)results[0];
		}
		/// <summary>
		/// Needs no token; the URL arrives wrapped in StringResponse.val.
		/// </summary>
		[SoapRpcMethod("/v2/api/GetForgotPasswordUrl", RequestNamespace="urn:ActionWebService", ResponseNamespace="urn:ActionWebService")][return: SoapElement("return")]
		public StringResponse GetForgotPasswordUrl()
		{
			object[] results = this.Invoke("GetForgotPasswordUrl", new object[0]);
			return (StringResponse)results[0];
		}
		public IAsyncResult BeginGetForgotPasswordUrl(AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("GetForgotPasswordUrl", new object[0], callback, asyncState);
		}
		public StringResponse EndGetForgotPasswordUrl(IAsyncResult asyncResult)
		{
			object[] results = this.EndInvoke(asyncResult);
			return (StringResponse)results[0];
		}
		/// <summary>
		/// Username and password go as two string parameters in the SOAP body; the reply holds the
		/// UserToken and a start_url.
		/// </summary>
		[SoapRpcMethod("/v2/api/Login", RequestNamespace="urn:ActionWebService", ResponseNamespace="urn:ActionWebService")][return: SoapElement("return")]
		public LoginResponse Login(string username, string password)
		{
			object[] results = this.Invoke("Login", new object[]
	{
		username,
		password
	});
			return (LoginResponse)results[0];
		}
		public IAsyncResult BeginLogin(string username, string password, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("Login", new object[]
	{
		username,
		password
	}, callback, asyncState);
		}
		public LoginResponse EndLogin(IAsyncResult asyncResult)
		{
			object[] results = this.EndInvoke(asyncResult);
			return (LoginResponse)results[0];
		}
		/// <summary>
		/// The whole audio clip travels inside NewSpot, so the request grows with the clip's size.
		/// </summary>
		[SoapRpcMethod("/v2/api/UploadSpot", RequestNamespace="urn:ActionWebService", ResponseNamespace="urn:ActionWebService")][return: SoapElement("return")]
		public Result UploadSpot(UserToken token, NewSpot new_spot)
		{
			object[] results = this.Invoke("UploadSpot", new object[]
	{
		token,
		new_spot
	});
			return (Result)results[0];
		}
		public IAsyncResult BeginUploadSpot(UserToken token, NewSpot new_spot, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("UploadSpot", new object[]
	{
		token,
		new_spot
	}, callback, asyncState);
		}
		public Result EndUploadSpot(IAsyncResult asyncResult)
		{
			object[] results = this.EndInvoke(asyncResult);
			return (Result)results[0];
		}
		/// <summary>
		/// Signs in from a stored UserToken instead of credentials and returns the same
		/// LoginResponse type as Login.
		/// </summary>
		[SoapRpcMethod("/v2/api/LoginViaToken", RequestNamespace="urn:ActionWebService", ResponseNamespace="urn:ActionWebService")][return: SoapElement("return")]
		public LoginResponse LoginViaToken(UserToken token)
		{
			object[] results = this.Invoke("LoginViaToken", new object[]
	{
		token
	});
			return (LoginResponse)results[0];
		}
		public IAsyncResult BeginLoginViaToken(UserToken token, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("LoginViaToken", new object[]
	{
		token
	}, callback, asyncState);
		}
		public LoginResponse EndLoginViaToken(IAsyncResult asyncResult)
		{
			object[] results = this.EndInvoke(asyncResult);
			return (LoginResponse)results[0];
		}
		/// <summary>
		/// Unlike the other operations, this one returns a bare bool, cast directly from the result
		/// array.
		/// </summary>
		[SoapRpcMethod("/v2/api/Logout", RequestNamespace="urn:ActionWebService", ResponseNamespace="urn:ActionWebService")][return: SoapElement("return")]
		public bool Logout(UserToken token)
		{
			object[] results = this.Invoke("Logout", new object[]
	{
		token
	});
			return (bool)results[0];
		}
		public IAsyncResult BeginLogout(UserToken token, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("Logout", new object[]
	{
		token
	}, callback, asyncState);
		}
		public bool EndLogout(IAsyncResult asyncResult)
		{
			object[] results = this.EndInvoke(asyncResult);
			return (bool)results[0];
		}
	}
}
namespace norvaria.NorvaRia
{
	/// <summary>
	/// Reply to CheckVersion: a Result together with the update flag and two URLs.
	/// </summary>
	[SoapType("CheckVersionResponse", "urn:ActionWebService")]
	public class CheckVersionResponse
	{
		public Result result;
		public string update_url;
		public string changelog_url;
		public bool update_available;
		public CheckVersionResponse()
		{
		}
	}
}
namespace norvaria.NorvaRia
{
	/// <summary>
	/// Status record embedded in the CheckVersion, GetSpot, NowPlaying and SpotPlaylist replies and
	/// returned alone by PlayedSpot and UploadSpot.
	/// </summary>
	[SoapType("Result", "urn:ActionWebService")]
	public class Result
	{
		public string reason;
		public int result_code;
		public string url;
		public Result()
		{
		}
	}
}
namespace norvaria.NorvaRia
{
	/// <summary>
	/// Request body for UploadSpot; the byte array audio is sent base64-encoded by the serializer,
	/// and the declared length and content_type travel beside it.
	/// </summary>
	[SoapType("NewSpot", "urn:ActionWebService")]
	public class NewSpot
	{
		public string[] tags;
		public byte[] audio;
		public string spot_title;
		public SongInfo song_info;
		public int length;
		public string content_type;
		public NewSpot()
		{
		}
	}
}
namespace norvaria.NorvaRia
{
	/// <summary>
	/// Describes one song; it appears in NewSpot, PlaylistInfo and SpotPlaylistResponse and is the
	/// argument of NowPlaying.
	/// </summary>
	[SoapType("SongInfo", "urn:ActionWebService")]
	public class SongInfo
	{
		public string artist;
		public string genre;
		public int play_count;
		public string album;
		public int rating;
		public string title;
		public int length_in_sec;
		public SongInfo()
		{
		}
	}
}
namespace norvaria.NorvaRia
{
	/// <summary>
	/// Reply to both Login and LoginViaToken.
	/// </summary>
	[SoapType("LoginResponse", "urn:ActionWebService")]
	public class LoginResponse
	{
		public string start_url;
		public UserToken token;
		public LoginResponse()
		{
		}
	}
}
namespace norvaria.NorvaRia
{
	/// <summary>
	/// Session credentials of id, session and token, sent as the first argument of every
	/// token-taking operation.
	/// </summary>
	[SoapType("UserToken", "urn:ActionWebService")]
	public class UserToken
	{
		public int id;
		public string session;
		public string token;
		public UserToken()
		{
		}
	}
}
namespace norvaria.NorvaRia
{
	/// <summary>
	/// Single-string wrapper returned by GetForgotPasswordUrl.
	/// </summary>
	[SoapType("StringResponse", "urn:ActionWebService")]
	public class StringResponse
	{
		public string val;
		public StringResponse()
		{
		}
	}
}
namespace norvaria.NorvaRia
{
	/// <summary>
	/// Nested in SpotInfo through its dj field.
	/// </summary>
	[SoapType("DJInfo", "urn:ActionWebService")]
	public class DJInfo
	{
		public int id;
		public string link;
		public string name;
		public DJInfo()
		{
		}
	}
}
namespace norvaria.NorvaRia
{
	/// <summary>
	/// Spot details carried inside GetSpotResponse.
	/// </summary>
	[SoapType("SpotInfo", "urn:ActionWebService")]
	public class SpotInfo
	{
		public string spot_title;
		public string spot_page;
		public string spot_audio;
		public int spot_id;
		public DJInfo dj;
		public string spot_link;
		public string[] spot_flags;
		public SpotInfo()
		{
		}
	}
}
namespace norvaria.NorvaRia
{
	/// <summary>
	/// Reply to GetSpot: a Result and the SpotInfo.
	/// </summary>
	[SoapType("GetSpotResponse", "urn:ActionWebService")]
	public class GetSpotResponse
	{
		public Result result;
		public SpotInfo spot_info;
		public GetSpotResponse()
		{
		}
	}
}
namespace norvaria.NorvaRia
{
	/// <summary>
	/// Reply to NowPlaying.
	/// </summary>
	[SoapType("NowPlayingResponse", "urn:ActionWebService")]
	public class NowPlayingResponse
	{
		public Result result;
		public string song_link;
		public string artist_link;
		public int spot_id;
		public NowPlayingResponse()
		{
		}
	}
}
namespace norvaria.NorvaRia
{
	/// <summary>
	/// Reply to GetFeedbackUrl, holding only the URL.
	/// </summary>
	[SoapType("GetFeedbackURLResponse", "urn:ActionWebService")]
	public class GetFeedbackURLResponse
	{
		public string url;
		public GetFeedbackURLResponse()
		{
		}
	}
}
namespace norvaria.NorvaRia
{
	/// <summary>
	/// Reply to SpotPlaylist.
	/// </summary>
	[SoapType("SpotPlaylistResponse", "urn:ActionWebService")]
	public class SpotPlaylistResponse
	{
		public Result result;
		public int[] spot_ids;
		public SongInfo[] songs;
		public SpotPlaylistResponse()
		{
		}
	}
}
namespace norvaria.NorvaRia
{
	/// <summary>
	/// Argument of SpotPlaylist, holding the songs array.
	/// </summary>
	[SoapType("PlaylistInfo", "urn:ActionWebService")]
	public class PlaylistInfo
	{
		public SongInfo[] songs;
		public PlaylistInfo()
		{
		}
	}
}
