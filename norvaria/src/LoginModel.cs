/*
 * Static login logic shared across the app. It handles logging in from saved tokens, with a
 * username and password, and anonymously, as well as logging out. Each successful login writes the
 * session token into Configuration and clears a lock-guarded, process-wide logged-out flag; logout
 * clears the token and sets the flag again. Anonymous login keeps its own token under separate
 * anon_ keys, so a user token and an anonymous token can be stored at the same time.
 */
using System;
namespace norvaria
{
	public class LoginModel
	{
		/// <summary>
		/// Monitor object shared by setLoggedOut and isLoggedOut so that reads and writes of the
		/// flag are serialized.
		/// </summary>
		protected static string sLock = "";
	
		/// <summary>
		/// Starts true, so isLoggedOut reports true until some login succeeds.
		/// </summary>
		protected static bool sIsLoggedOut = true;
	
		public LoginModel()
		{		
		}
		
        /// <summary>
        /// An empty token string returns false without contacting the server. An exception from
        /// verification is logged and leaves response null, which is treated as failure. The saved
        /// values come from the server response, not from the token that was passed in.
        /// </summary>
        public static bool doTokenLoginWithToken(NorvaRia.UserToken token)
        {
			if(!token.token.Equals("")) {
				NorvaRia.LoginResponse response = null;
				
				try{
					response = SpotAPI.verifyLoginToken(ref token);
				}
				catch(System.Exception exc)
				{
					Logger.log("Caught exception while logging in via token: "+exc.Message);
				}
				
				if(response != null)
				{
					Configuration.setConfig("token", response.token.token);
					Configuration.setConfig("token_id", response.token.id);
					Configuration.setConfig("token_session", response.token.session);
				
					setLoggedOut(false);
					return true;
				}
			}
            return false;
        }
        
        /// <summary>
        /// Missing entries fall back to -1 or null, and any of those aborts. Autologin must equal
        /// "True", which is what doLogin stores via ""+true.
        /// </summary>
        public static bool doTokenLogin()
        {
            NorvaRia.UserToken currentToken = new NorvaRia.UserToken();
			currentToken.id = Configuration.getInt("token_id", -1);
			currentToken.token = Configuration.getString("token", null);
			currentToken.session = Configuration.getString("token_session", null);

			// grab autologin config
			String autologin = Configuration.getString("autologin");

			// isAnonymous is cleared before verification, so it stays false even if the token is
			// rejected.
			if(autologin.Equals("True") && currentToken.id != -1 && currentToken.token != null && currentToken.session != null)
			{
				Configuration.setConfig("isAnonymous", false);
				return doTokenLoginWithToken(currentToken);
			}
			return false;
		}
		
        public static bool doAnonymousTokenLogin()
        {
            NorvaRia.UserToken currentToken = new NorvaRia.UserToken();
			currentToken.id = Configuration.getInt("anon_token_id");
			currentToken.token = Configuration.getString("anon_token");
			currentToken.session = Configuration.getString("anon_token_session");

			return doTokenLoginWithToken(currentToken);
        }

        /// <summary>
        /// A negative token id in the response means the server rejected the credentials. Any
        /// exception, including one from a null response, is logged and yields false.
        /// </summary>
        public static bool doLogin(String inUsername, String inPassword, bool inAutoLogin)
        {
            NorvaRia.LoginResponse response = null;
			NorvaRia.UserToken userToken;
			
            try {
                response = SpotAPI.Login(inUsername, inPassword);
                if(response.token.id < 0) {
                    return false;
                }
            }
            catch(System.Exception exc)
            {
				Logger.log("Exception while logging in via username and password: "+exc.Message);
                return false;
            }

            if(response == null)
				return false;

			Logger.log("token received");

			userToken = response.token;

            Configuration.setConfig("username", inUsername);
            Configuration.setConfig("autologin", ""+inAutoLogin);
            Configuration.setConfig("isAnonymous", false);
            // Without autologin the token is blanked with id -1, so a later doTokenLogin declines
            // to use it.
            if(inAutoLogin)
            {
				Configuration.setConfig("token", userToken.token);
				Configuration.setConfig("token_id", userToken.id);
				Configuration.setConfig("token_session", userToken.session);
            } else {
				Configuration.setConfig("token", "");
				Configuration.setConfig("token_id", -1);
				Configuration.setConfig("token_session", "");
            }
			Configuration.save();
			Logger.log("Configuration saved.");
			
			setLoggedOut(false);
            return true;
        }
        
		/// <summary>
		/// Falls back to a login with empty credentials, then records the token SpotAPI now holds
		/// as the anonymous token. The settings written here override the autologin and isAnonymous
		/// values that doLogin wrote. Configuration is saved even when both attempts fail.
		/// </summary>
		public static bool loginAnonymously()
		{
            bool didLogon = doAnonymousTokenLogin();
            if(!didLogon) {
              didLogon = doLogin("", "", true);
            }

            if(didLogon)	
            {
              Configuration.setConfig("autologin", true);
              Configuration.setConfig("isAnonymous", true);
              Configuration.setConfig("anon_token", SpotAPI.getToken().token);
              Configuration.setConfig("anon_token_id", SpotAPI.getToken().id);
              Configuration.setConfig("anon_token_session", SpotAPI.getToken().session);
            }

			Configuration.save();
			return didLogon;
		}

        /// <summary>
        /// The cleared settings are saved before the server logout, so they are persisted even if
        /// SpotAPI.Logout throws.
        /// </summary>
        public static void logout()
        {
            Configuration.setConfig("username", "");
            Configuration.setConfig("token", "");
            Configuration.setConfig("token_id", "");
            Configuration.setConfig("token_session", "");
            Configuration.setConfig("autologin", "false");
            Configuration.save();
            SpotAPI.Logout();
            setLoggedOut(true);
        }
        
        
        public static void setLoggedOut(bool inVal) 
        {
			lock(sLock)
			{
				sIsLoggedOut = inVal;
			}
        }
        
        public static bool isLoggedOut()
        {
			bool val;
			lock(sLock)
			{
				val = sIsLoggedOut;
			}
			return val;
        }
    }
}
