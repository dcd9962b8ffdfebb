/*
 * Uploads one byte range of a local file over a raw TCP socket and reports the server's reply.
 * Send connects to the hosting page's host on App.SocketPort. Once connected, it starts a receive
 * loop and the sending at the same time. Sending writes a text header, then the file bytes from
 * start to end in chunks, and reports progress after each chunk. The uploadSocket field is shared
 * by all these steps. The first data received ends the upload: it is passed to onComplete and the
 * socket is closed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Windows.Browser;
using System.Text;
using Lanrotec.Box;
using Lanrotec.Box.Uploader;
using System.IO;
using FileInfo = System.IO.FileInfo;

namespace Lanrotec.Box.UploaderLite {
    public class SocketSend {
        FileInfo file;
        string code;
        Action<string> onComplete;
        Action<long> onProgress;
        Socket uploadSocket;

        /// <summary>
        /// Serves both as the receive buffer size and as the largest chunk of file data sent at
        /// once.
        /// </summary>
        int bufferSize = 10240;

        public SocketSend(string code, FileInfo file, Action<string> onComplete, Action<long> onProgress) {
            this.code = code;
            this.file = file;
            this.onComplete = onComplete;
            this.onProgress = onProgress;
        }

        public void Send(long start, long end) {

            Action<string> onEnd = (res) => {

                // onComplete runs before the socket is closed. Closing makes socket.Connected
                // false, which stops the receive loop after its first message.
                onComplete(res);

                if (uploadSocket != null && uploadSocket.Connected) {
                    try {
                        uploadSocket.Shutdown(SocketShutdown.Both);
                    } catch {
                    }
                    uploadSocket.Close();
                }

                uploadSocket = null; 
            };

            Action<object, SocketAsyncEventArgs> connectCallback = (s, args) => {

                Socket client = s as Socket;
                // A failed connection is reported to the caller as an empty string.
                if (client == null || !client.Connected) {
                    onEnd("");
                    return;
                }

                startReceive(client, args, onEnd);
                // The empty callback means finishing the send triggers nothing; completion is
                // driven only by the server's reply.
                startSend(client, start, end, (sendEnd) => {}); 

            };


            try {
                connectServer(connectCallback);
            } catch {
                // Exceptions thrown while creating the socket or starting the connect are also
                // reported as an empty string.
                onEnd(""); 
            }

        }

        private void connectServer(Action<object, SocketAsyncEventArgs> callback ){

            uploadSocket = new Socket(
                    AddressFamily.InterNetwork,
                    SocketType.Stream,
                    ProtocolType.Tcp);

            uploadSocket.NoDelay = true;
            uploadSocket.ReceiveBufferSize = bufferSize;


            //connect
            SocketAsyncEventArgs connectArgs = new SocketAsyncEventArgs();
            // The server is assumed to be the host that served the page, reached on the configured
            // socket port.
            connectArgs.RemoteEndPoint = new DnsEndPoint(HtmlPage.Document.DocumentUri.Host, App.SocketPort);
            connectArgs.Completed += new EventHandler<SocketAsyncEventArgs>(callback);

            // false: 已同步完成，不会再触发 Completed
            if (!uploadSocket.ConnectAsync(connectArgs))
                callback(uploadSocket, connectArgs);
        } 

        private void startReceive(Socket socket , SocketAsyncEventArgs connectArgs, Action<string> onReceive) {

            // receive
            SocketAsyncEventArgs receiveArgs = new SocketAsyncEventArgs();
            receiveArgs.RemoteEndPoint = connectArgs.RemoteEndPoint;

            byte[] buffer = new byte[bufferSize];
            receiveArgs.SetBuffer(buffer, 0, buffer.Length);

            EventHandler<SocketAsyncEventArgs> received = null;
            received = (sender, e) => {

                string res = Encoding.UTF8.GetString(e.Buffer, 0, e.BytesTransferred);

                onReceive(res);

                // Keeps receiving while the socket stays connected. When ReceiveAsync completes
                // synchronously, the handler is invoked directly, because Completed will not fire.
                if (socket.Connected && !socket.ReceiveAsync(e)) {
                    received(socket, e);
                } 

            };
            receiveArgs.Completed += received;


            if (!socket.ReceiveAsync(receiveArgs))
                received(socket, receiveArgs);


        }

        private void startSend (Socket socket, long start, long end, Action<long> onEnd ) {

            //send
            int chunkSize = bufferSize;

            FileStream fileStream = file.OpenRead();

            // Closes the file stream opened above and passes on the last position. It runs on
            // normal finish and on failure.
            Action<long> _onEnd = (pos) => {
                
                fileStream.Close();
                onEnd(pos);

            };


            Action<long> sendFile = null;
            sendFile = (pos) => {

                // Each chunk is at most bufferSize bytes. With start 0 and end 25000, the chunks
                // are 10240, 10240 and 4520 bytes, and the last one reaches end exactly.
                byte[] bytes = new byte[(int)Math.Min(chunkSize, end - pos)];

                var sendBuff = new List<ArraySegment<byte>>();

                var sendArgs = new SocketAsyncEventArgs();
                sendArgs.RemoteEndPoint = socket.RemoteEndPoint;                
                EventHandler<SocketAsyncEventArgs> sent = (s, e) => {


                    e.Dispose();
                    e = null;


                    long sendEnd = (pos + bytes.Length);

                    // Sends the next chunk from the handler of the previous one, so chunks go out
                    // strictly in order with only one send pending at a time.
                    if (sendEnd >= end) {
                        _onEnd(sendEnd);
                    } else {
                        sendFile(sendEnd);
                    }

                    // Reports bytes sent since start, not the file position. With start 5000, the
                    // first report is 10240.
                    onProgress(sendEnd - start);

                };
                sendArgs.Completed += sent;


                try {

                    // Seeks explicitly for every chunk, so the read position always matches pos.
                    fileStream.Seek(pos, SeekOrigin.Begin);
                    fileStream.Read(bytes, 0, bytes.Length);


                    sendBuff.Add(new ArraySegment<byte>(bytes));
                    sendArgs.BufferList = sendBuff;

                    if (!socket.SendAsync(sendArgs))
                        sent(socket, sendArgs);

                } catch {
                    // On a read or send failure, the stream is closed and the position of the
                    // chunk that failed is reported.
                    _onEnd(pos);
                }
            };



            Action sendHeader = () => {

                // The blank line ("\r\n\r\n") ends the header; the raw bytes follow it. dataLength
                // is end minus start, e.g. 25000 for the range 0 to 25000.
                string header = string.Format("/upload?cmd={0}&pos={1}&code={2}&dataLength={3}&by=sl\r\n\r\n", (int)RequestCmds.UploadBinary, start, code, end-start);             

                byte[] headerBytes = Encoding.UTF8.GetBytes(header);
                
                var sendBuff = new List<ArraySegment<byte>>();

                var sendArgs = new SocketAsyncEventArgs();
                sendArgs.RemoteEndPoint = socket.RemoteEndPoint;                
                EventHandler<SocketAsyncEventArgs> sent = (s, e) => {

                    e.Dispose();
                    e = null;

                    // Delays the first file chunk by 100 ms on the thread running this handler.
                    Thread.Sleep(100);

                    sendFile(start);
                };
                sendArgs.Completed += sent;

                try {
                    sendBuff.Add(new ArraySegment<byte>(headerBytes));
                    sendArgs.BufferList = sendBuff;

                    if (!socket.SendAsync(sendArgs))
                        sent(socket, sendArgs);
                } catch {
                    _onEnd(start);
                }
            };

            sendHeader();

        }
        
    }
}
