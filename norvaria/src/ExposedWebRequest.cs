/*
 * Wraps a WebRequest and a WebResponse so that traffic can be logged, forwarding the members they
 * override, including Equals, GetHashCode and ToString, to the wrapped object. On the request side
 * only the synchronous GetRequestStream adds anything, handing back the body stream inside
 * LoggingProxyStream. On the response side GetResponseStream reads the whole body into memory,
 * closes the real response, logs the body as text and returns the in-memory copy rewound to the
 * start. The request's GetResponse does not wrap its result, so the two classes are joined only by
 * a caller.
 */
using System;
using System.IO;

namespace norvaria
{
	public class ExposedWebRequest : System.Net.WebRequest
	{
		/// <summary>
		/// The wrapped request; every overridden member forwards to it and none checks it for null.
		/// </summary>
		protected System.Net.WebRequest mBase;
		public ExposedWebRequest(System.Net.WebRequest inBase)
		{
			mBase = inBase;
		}
		
		/// <summary>
		/// Each call wraps a new base stream, so only bodies written through this synchronous path
		/// are logged; the Begin/End pair below hands back the raw stream.
		/// </summary>
		public override System.IO.Stream GetRequestStream()
		{
			return new LoggingProxyStream(mBase.GetRequestStream());
		}
		
		public override void Abort()
		{
			mBase.Abort();
		}
		public override System.IAsyncResult BeginGetRequestStream(System.AsyncCallback callback, object state)
		{
			return mBase.BeginGetRequestStream(callback, state);
		}

		public override System.IAsyncResult BeginGetResponse(System.AsyncCallback callback, object state)
		{
			return mBase.BeginGetResponse(callback, state);
		}

		public override string ConnectionGroupName
		{
			get
			{
				return mBase.ConnectionGroupName;
			}
			set
			{
				mBase.ConnectionGroupName = value;
			}
		}

		public override long ContentLength
		{
			get
			{
				return mBase.ContentLength;
			}
			set
			{
				mBase.ContentLength = value;
			}
		}

		public override string ContentType
		{
			get
			{
				return mBase.ContentType;
			}
			set
			{
				mBase.ContentType = value;
			}
		}

		public override System.Runtime.Remoting.ObjRef CreateObjRef(System.Type requestedType)
		{
			return mBase.CreateObjRef(requestedType);
		}

		public override System.Net.ICredentials Credentials
		{
			get
			{
				return mBase.Credentials;
			}
			set
			{
				mBase.Credentials = value;
			}
		}

		public override System.IO.Stream EndGetRequestStream(System.IAsyncResult asyncResult)
		{
			return mBase.EndGetRequestStream(asyncResult);
		}

		public override System.Net.WebResponse EndGetResponse(System.IAsyncResult asyncResult)
		{
			return mBase.EndGetResponse(asyncResult);
		}

		public override bool Equals(object obj)
		{
			return mBase.Equals(obj);
		}

		public override int GetHashCode()
		{
			return mBase.GetHashCode();
		}

		public override System.Net.WebResponse GetResponse()
		{
			return mBase.GetResponse();
		}

		public override System.Net.WebHeaderCollection Headers
		{
			get
			{
				return mBase.Headers;
			}
			set
			{
				mBase.Headers = value;
			}
		}

		public override object InitializeLifetimeService()
		{
			return mBase.InitializeLifetimeService();
		}

		public override string Method
		{
			get
			{
				return mBase.Method;
			}
			set
			{
				mBase.Method = value;
			}
		}

		public override bool PreAuthenticate
		{
			get
			{
				return mBase.PreAuthenticate;
			}
			set
			{
				mBase.PreAuthenticate = value;
			}
		}

		public override System.Net.IWebProxy Proxy
		{
			get
			{
				return mBase.Proxy;
			}
			set
			{
				mBase.Proxy = value;
			}
		}

		public override Uri RequestUri
		{
			get
			{
				return mBase.RequestUri;
			}
		}

		public override int Timeout
		{
			get
			{
				return mBase.Timeout;
			}
			set
			{
				mBase.Timeout = value;
			}
		}

		public override string ToString()
		{
			return mBase.ToString();
		}
	}
	
	public class ExposedWebResponse : System.Net.WebResponse
	{
		protected System.Net.WebResponse mBase;
		public ExposedWebResponse(System.Net.WebResponse inBase)
		{
			mBase = inBase;
		}

		/// <summary>
		/// Reads the whole body up front: a 2500-byte body could arrive as 1024, 1024, 452 and then
		/// 0, which ends the loop. The base response is closed here, so this is meant to be called
		/// once.
		/// </summary>
		public override System.IO.Stream GetResponseStream()
		{
			System.IO.Stream responseStream = mBase.GetResponseStream();
			MemoryStream bodyStream = new MemoryStream();
			byte[] buffer = new byte[1024];
			int readCount;
			do
			{
				readCount = responseStream.Read(buffer, 0, buffer.Length);
				bodyStream.Write(buffer, 0, readCount);
			} while (readCount > 0);
			responseStream.Close();
			mBase.Close();
			// The reader is never disposed, because disposing it would close bodyStream as well.
			StreamReader reader = new StreamReader(bodyStream);
			bodyStream.Seek(0, SeekOrigin.Begin);
			string body = reader.ReadToEnd();
			Logger.log(body);
			// ReadToEnd left the position at the end; rewinding again hands the caller the full
			// body.
			bodyStream.Seek(0, SeekOrigin.Begin);
			return bodyStream;
		}

		public override void Close()
		{
			mBase.Close();
		}

		public override long ContentLength
		{
			get
			{
				return mBase.ContentLength;
			}
			set
			{
				mBase.ContentLength = value;
			}
		}

		public override string ContentType
		{
			get
			{
				return mBase.ContentType;
			}
			set
			{
				mBase.ContentType = value;
			}
		}

		public override System.Runtime.Remoting.ObjRef CreateObjRef(System.Type requestedType)
		{
			return mBase.CreateObjRef(requestedType);
		}

		public override bool Equals(object obj)
		{
			return mBase.Equals(obj);
		}

		public override int GetHashCode()
		{
			return mBase.GetHashCode();
		}

		public override System.Net.WebHeaderCollection Headers
		{
			get
			{
				return mBase.Headers;
			}
		}

		public override object InitializeLifetimeService()
		{
			return mBase.InitializeLifetimeService();
		}

		public override Uri ResponseUri
		{
			get
			{
				return mBase.ResponseUri;
			}
		}

		public override string ToString()
		{
			return mBase.ToString();
		}
	}
}
