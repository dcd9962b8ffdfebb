/*
 * Holds the state of one socket connection's upload, and inherits NameValueCollection to store
 * name/value pairs.
 */
using System;
using System.Collections.Specialized;
using System.Net.Sockets;
using System.Security.Cryptography;
namespace Lanrotec.Box.Uploader {
	class SocketSession : NameValueCollection {
		public Uri RemoteUri;
		public bool IsConnected;
		public string SessionId;
		public Socket ClientSocket;
		public byte [] ReceiveBuffer;
		public byte [] SendBuffer;
		/// <summary>
		/// ReceiveBuffer 中已收到的字节数，与其中请求头（到空行为止）的长度；头后面的是上传的内容
		/// </summary>
		public int Received;
		public int HeaderLength;
		/// <summary>
		/// Static, so one array is shared by every session.
		/// </summary>
		static byte [] sharedBuffer;
	}
}
