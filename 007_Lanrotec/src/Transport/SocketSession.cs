using System;
using System.Collections.Specialized;
using System.Net.Sockets;
using System.Security.Cryptography;
using Lanrotec.Box.Uploader;
namespace Transport {
	/// <summary>
	/// Inherits NameValueCollection, so a session can also hold string key/value pairs alongside
	/// its socket state.
	/// </summary>
	class SocketSession : NameValueCollection {
		public Uri RemoteUri;
		public bool IsConnected;
		public string SessionId;
		public Socket ClientSocket;
		public byte [] ReceiveBuffer;
		public byte [] SendBuffer;
		/// <summary>
		/// Static, so one array is shared by every session, unlike the per-connection receive and
		/// send buffers.
		/// </summary>
		static byte [] sharedBuffer;
	}
}
