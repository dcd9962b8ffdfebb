/*
 * Reader contract: Init takes an optional path, temp path, URL or stream, and ReadPage returns
 * string pages.
 */
using System.IO;


namespace Lanrotec.Box.Core
{
    public interface IFileReander
    {
        void CheckTempFile();
        string ContentType { get; }
        void Init(string filePath = null, string tempPath = null, string downloadUrl = null, FileStream fileStream = null);
        string ReadPage(int pageIndex, int pageSize);
    }

}
