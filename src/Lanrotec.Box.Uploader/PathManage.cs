/*
 * Works out a file's path once, when constructed, and derives the temporary path by appending
 * ".tmp".
 */
using System.IO;
using Lanrotec.Box.Data;
using File = Lanrotec.Box.Data.File;
namespace Lanrotec.Box.Uploader {
	public class PathManage {
		public File File;
		string cachedPath;
		public PathManage(File file) {
			File = file;
			// The path is read only here, so later changes to the File or to the public File field
			// leave FilePath stale.
			cachedPath = file.GetPathAndName();
		}
		public virtual string FilePath { get { return cachedPath; } }
		/// <summary>
		/// 上传中的文件，上传完并校验后移到 FilePath
		/// </summary>
		public virtual string TempFilePath { get { return cachedPath + ".tmp"; } }
	}
}
