/*
 * Wraps another stream and passes every call through to it. Text given to Write and BeginWrite is
 * also collected, decoded as ASCII, and Close writes all of it in one Logger.log call before
 * closing the wrapped stream. Reads are forwarded without being recorded.
 */
using System;
using System.IO;
using System.Runtime.Remoting;
using System.Text;
using norvaria;

namespace norvaria
{
	public class LoggingProxyStream : Stream
	{
		private Stream mBase;
		/// <summary>
		/// Grows with every captured write until Close. ASCII decoding turns bytes above 127 into
		/// '?'.
		/// </summary>
		private string mMessage = "";

		public LoggingProxyStream(Stream inRealStream)
		{
			mBase = inRealStream;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			mMessage += System.Text.Encoding.ASCII.GetString(buffer, offset, count);			
			mBase.Write(buffer, offset, count);
		}

		public override System.IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			return mBase.BeginRead (buffer, offset, count, callback, state);
		}
		public override System.IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			mMessage += System.Text.Encoding.ASCII.GetString(buffer, offset, count);
			return mBase.BeginWrite (buffer, offset, count, callback, state);
		}
		public override bool CanRead
		{
			get
			{
				return mBase.CanRead;
			}
		}
		public override bool CanSeek
		{
			get
			{
				return mBase.CanSeek;
			}
		}
		public override bool CanWrite
		{
			get 
			{
				return mBase.CanWrite;
			}
		}
		public override void Close()
		{
			// Logged before the wrapped stream closes. If the text contains "password", Logger
			// replaces the whole entry.
			Logger.log (mMessage);
			mBase.Close ();
		}
		public override ObjRef CreateObjRef(Type requestedType)
		{
			return mBase.CreateObjRef (requestedType);
		}
		public override int EndRead(IAsyncResult asyncResult)
		{
			return mBase.EndRead (asyncResult);
		}
		public override void EndWrite(IAsyncResult asyncResult)
		{
			mBase.EndWrite (asyncResult);
		}
		public override bool Equals (object obj)
		{
			// Also reports equality with any object the wrapped stream considers equal to itself.
			return obj == this || mBase.Equals (obj);
		}
		public override int GetHashCode()
		{
			return mBase.GetHashCode ();
		}
		public override object InitializeLifetimeService()
		{
			return mBase.InitializeLifetimeService ();
		}
		public override long Length
		{
			get
			{
				return mBase.Length;
			}
		}
		public override long Position
		{
			get
			{
				return mBase.Position;
			}
			set
			{
			}
		}
		public override int Read(byte [] buffer, int offset, int count)
		{
			return mBase.Read (buffer, offset, count);
		}
		public override void Flush()
		{
			mBase.Flush ();
		}
		public override int ReadByte()
		{
			return mBase.ReadByte ();
		}
		public override long Seek(long offset, SeekOrigin origin)
		{
			return mBase.Seek (offset, origin);
		}
		public override void SetLength(long value)
		{
			mBase.SetLength (value);
		}
		public override string ToString()
		{
			return mBase.ToString ();
		}
		public override void WriteByte(byte value)
		{
			mBase.WriteByte(value);
		}
	}
}
