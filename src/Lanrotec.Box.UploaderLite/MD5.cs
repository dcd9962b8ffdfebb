using System;
using System.IO;

namespace Lanrotec.Box.UploaderLite
{
    /// <summary>
    /// MD5，算大文件时汇报进度（插件的运行库中没有 MD5）
    /// </summary>
    public abstract class MD5
    {
        /// <summary>
        /// 流的 MD5；每算完一块调用 progress(已算的字节数, 总字节数)，progress 抛出异常时停止
        /// </summary>
        public byte[] ComputeHash(Stream stream, Action<long, long> progress)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                // Reads 81920-byte blocks from the stream's current position, reporting after each
                // block.
                var buffer = new byte[81920];
                long current = 0;
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    md5.TransformBlock(buffer, 0, count, null, 0);
                    current += count;
                    if (progress != null)
                        progress(current, stream.Length);
                }
                // An empty final block completes the hash; Hash is valid only after this call.
                md5.TransformFinalBlock(buffer, 0, 0);
                return md5.Hash;
            }
        }
    }
}
