/*
 * Reads a text file and decodes it with an encoding chosen from its byte-order mark. The text is
 * split into chunks of 20 MiB of characters, and one chunk is returned as JSON; TotalPage tells
 * the caller how many chunks exist, and pageIndex picks one. If decoding throws a
 * DecoderFallbackException, an error JSON with StatusCode -1 is returned instead.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using Lanrotec.Box.Core;

namespace Lanrotec.Box.FileConverters
{
    public class TextReader : BaseReader,IFileReander
    {
        public override string ContentType
        {
            get
            {
                return "text/plain";
            }
        }
        // Read file encode type
        /// <param name="file">File Path</param>
        public static Encoding GetFileEncodeType(string file)
        {
            // StreamReader detects UTF-8, UTF-16 and UTF-32 byte-order marks by default. Reading
            // one character makes CurrentEncoding reflect what was detected; without a mark it
            // stays Encoding.Default.
            using (StreamReader sr = new StreamReader(file, Encoding.Default))
            {
                sr.Read();
                return sr.CurrentEncoding;
            }
        }
        /// <summary>
        /// True when the byte at index equals any of values; index must lie inside source.
        /// </summary>
        static bool HasValue(byte[] source, int index, params int[] values)
        {
            return values.Contains(source[index]);
        }

        public override string ReadPage(int pageIndex, int pageSize)
        {
            SafeCheckPath(this.PhysicFilePath);
            if (!File.Exists(PhysicFilePath)) {
                throw new FileNotFoundException(PhysicFilePath);
            }
            Encoding encoding = GetFileEncodeType(PhysicFilePath);
            byte[] bytes = File.ReadAllBytes(PhysicFilePath);
            // The chunk size counts characters, not bytes: 20 * 1024 * 1024 = 20,971,520.
            var preSize = 20 * 1024 * 1024;
            try
            {
                // The BOM character is trimmed in case decoding left it at the start of the text.
                var text = encoding.GetString(bytes).TrimStart('\uFEFF');
                // One slot per started chunk; an empty text still has one (empty) chunk.
                string[] contents = text.Length > preSize ? new string[(text.Length + preSize - 1) / preSize] : new string[] { text };
                for (int i = 0; i < contents.Length; i++)
                {
                    // Each slice starts at i * preSize, and the last one takes what remains. For
                    // 45,000,000 characters there are (45,000,000 + 20,971,519) / 20,971,520 = 3
                    // chunks, of 20,971,520, 20,971,520 and 3,056,960 characters.
                    contents[i] = text.Substring(i * preSize, i * preSize + preSize > text.Length ? text.Length - i * preSize : preSize);
                }
                result.TotalPage = contents.Length;
                // pageIndex counts from 1; 0 gives the first chunk
                result.Content = contents[Math.Max(pageIndex, 1) - 1];
                result.ContentType = "application/json; charset=utf-8";
                // Only these fields are serialized, so result members such as ContentEncoding are
                // left out.
                return Lanrotec.Core.Parser.ToJson(new
                {
                    Filename = result.Filename,
                    indexUrl = result.indexUrl,
                    IndexUrl = result.IndexUrl,
                    TotalPage = result.TotalPage,
                    Sheets = result.Sheets,
                    Content = result.Content,
                    ContentType = result.ContentType
                });
            }
            catch (DecoderFallbackException ex)
            {
                // The error reply reports one page and StatusCode -1 along with the exception
                // message.
                result.ContentType = "application/json; charset=utf-8";
                result.TotalPage = 1;
                result.ErrorCode = "500";
                result.ErrorMessage = ex.Message;
                result.Content = bytes;
                result.StatusCode = -1;
                return Lanrotec.Core.Parser.ToJson(new
                {
                    ErrorCode = result.ErrorCode,
                    ErrorMessage = result.ErrorMessage,
                    TotalPage = result.TotalPage,
                    StatusCode = -1,
                    Content = (string)result.Content,
                    ContentType = result.ContentType
                });
            }
        }
        
    }
}
