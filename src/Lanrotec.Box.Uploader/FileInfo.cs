/*
 * Plain data holder for the state of one upload: public fields plus one auto-property, with no
 * logic of its own.
 */
using System;
namespace Lanrotec.Box.Uploader {
	public class FileInfo : object {
		public string Name;
		public long Size;
		public long Pos;
		public int BlockSize;
		public string PartCode;
		public string Code;
		public long Uploaded;
		public string Dir;
		public string FetchCode;
		public DateTime UploadTime;
		public string SpaceFileId;
		public string Path;
		public string PathFolderId { get; set; }
	}
}
