using System.IO;
using Lanrotec.Box.Data;
namespace Lanrotec.Box.Uploader {
	public class PathManage {
		public File File;
		string cachedPath;
		public PathManage(File file) {
		}
		/// <summary>
		/// Get-only and virtual: subclasses override these to supply the stored and temporary file
		/// locations.
		/// </summary>
		public virtual string FilePath { get; }
		public virtual string TempFilePath { get; }
	}
}
