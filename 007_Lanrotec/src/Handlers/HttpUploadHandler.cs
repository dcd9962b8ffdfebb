using System;
using System.Web;
using Lanrotec.Box.Uploader;
namespace Handlers {
	class HttpUploadHandler : UploadHandler {
		Action onCompleted;
		/// <summary>
		/// Always returns the request given to the constructor, so one handler serves exactly one
		/// HTTP request.
		/// </summary>
		public override HttpRequest Req => request;
		HttpRequest request;
		public HttpUploadHandler(HttpRequest request, Action onCompleted) {
			this.request = request;
			this.onCompleted = onCompleted;
		}
	}
}
