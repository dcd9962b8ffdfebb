/*
 * Adapts an HttpRequest to UploadHandler. It hands the base class the request and an empty input
 * stream, then runs a callback once the base upload reports success.
 */
using System;
using System.Web;
namespace Lanrotec.Box.Uploader {
	class HttpUploadHandler : UploadHandler {
		Action onCompleted;
		public override HttpRequest Req => request;
		HttpRequest request;
		public HttpUploadHandler(HttpRequest request, Action onCompleted) {
			this.request = request;
			this.onCompleted = onCompleted;
		}
		/// <summary>
		/// 上传服务器已把这一块写进了临时文件，这里没有内容要写
		/// </summary>
		protected override System.IO.Stream InputStream => System.IO.Stream.Null;
		/// <summary>
		/// 文件上传完（回复 OK）时调用 onCompleted
		/// </summary>
		protected override string Upload() {
			// The base class does all the work; the callback runs only when the result equals
			// SuccessFlag exactly and a callback was given.
			var result = base.Upload();
			if (result == RequestParameter.SuccessFlag && onCompleted != null)
				onCompleted();
			// The result is returned unchanged whether or not the callback ran.
			return result;
		}
	}
}
