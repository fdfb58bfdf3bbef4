/*
 * An application-wide controller that forwards playback events to MainForm. It shows the iTunes
 * panel when playback ends, opens a downloaded spot, and updates the song and artist names and
 * links on each track change. It also navigates the browser to any result URL in the now-playing
 * response.
 */
using System;
namespace norvaria
{
	public class MainController
	{
		protected static MainController sInstance = null;
		
		/// <summary>
		/// Each construction replaces the shared instance, so the most recently created controller
		/// is the one instance() returns.
		/// </summary>
		public MainController()
		{
			sInstance = this;
		}
        
        public static MainController instance()
        {
			if(sInstance == null) {
				sInstance = new MainController();
			}
			return sInstance;
        }

        public void donePlaying()
        {
        	MainForm.instance().showITunesPanel();
        }
        
        public void showSpot(DownloadedSpot inDownloadedSpot)
        {
            MainForm.instance().showSpotPanel(inDownloadedSpot.getSpotTitle(),
                                inDownloadedSpot.getDJName(),
                                inDownloadedSpot.getSpotID(),
                                inDownloadedSpot.getPage(),
                                inDownloadedSpot.getSpotLink(),
                                inDownloadedSpot.getDJLink());
        }
        
        /// <summary>
        /// The track decides the label text and the response decides the links. A null track gives
        /// empty text, and a null response gives null links. Navigation happens only for a
        /// non-empty result URL, and the spot button is enabled exactly when a track is present.
        /// </summary>
        public void trackChangedWith(NorvaRia.NowPlayingResponse inResponse, iTunesLib.IITTrack inTrack)
        {
            Logger.log("trackChangedWith: "+(inTrack==null?"null":inTrack.Name));
        
            if(inTrack != null && inTrack.Name != null)
        	{
				MainForm.instance().setCurrentSongNameAndLink(inTrack.Name, inResponse == null ? null : inResponse.song_link);
            }
            else {
            	MainForm.instance().setCurrentSongNameAndLink("", null);
            }
            
            if(inTrack != null && inTrack.Artist != null)
        	{
				MainForm.instance().setCurrentArtistNameAndLink(inTrack.Artist, inResponse == null ? null : inResponse.artist_link);
			}
            else {
            	MainForm.instance().setCurrentArtistNameAndLink("", null);
            }
            

            if(inResponse != null && inResponse.result.url != null && !inResponse.result.url.Equals(""))
                MainForm.instance().navigate(inResponse.result.url);
            
            if(inTrack != null)
                MainForm.instance().enableSpotButton();
            else
                MainForm.instance().disableSpotButton();
        }
	}
}
