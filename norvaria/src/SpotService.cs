/*
 * A SOAP client pointed at the configured "serverLoc" URL, or at kDefaultServerLoc when none is
 * set. Each request and response is wrapped in ExposedWebRequest and ExposedWebResponse.
 */
using System;
using System.Net;
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace norvaria
{
	/// <summary>
	/// Summary description for SpotService.
	/// </summary>
	public class SpotService : NorvaRia.ClientService 
	{
		public SpotService()
		{
			Url = Configuration.getString("serverLoc", Configuration.kDefaultServerLoc);
		}

		protected override WebRequest GetWebRequest(Uri uri)
		{
			HttpWebRequest request = (HttpWebRequest) base.GetWebRequest(uri);
			ServicePoint point = request.ServicePoint;
			// The ServicePoint is shared per host, so this stops every POST to that server from
			// first sending Expect: 100-continue and waiting for an interim reply.
			point.Expect100Continue = false;
			request.KeepAlive = false;
			return new ExposedWebRequest(request);
		}
		
		protected override WebResponse GetWebResponse(WebRequest request)
		{
			WebResponse response = base.GetWebResponse(request);
			return new ExposedWebResponse(response);
		}
		
		protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
		{
			return new ExposedWebResponse(base.GetWebResponse(request, result));
        }
		 
	}
}
