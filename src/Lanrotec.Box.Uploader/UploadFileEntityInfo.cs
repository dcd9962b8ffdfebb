/*
 * Pairs a File with a SpaceFile; it has no logic.
 */
using Lanrotec.Box.Services;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
namespace Lanrotec.Box.Uploader {
	public class UploadFileEntityInfo {
		public File File;
		public SpaceFile SpaceFile;
	}
}
