/*
 * Gzips the content of files whose name ends in ".txt", in any letter case, and appends ".gz" to
 * their stored name. HandleFile and NewFileName both derive from OriginalFileName, so it must be
 * set before either is read. With the default empty name, HandleFile returns false.
 */
using System.IO.Compression;
using Talrenia.Attachments.Common.Helpers.Preprocessors;

namespace Talrenia.Attachments.Example
{
    /// <summary>Gzips text files: a.txt is stored as a.txt.gz.</summary>
    public class GzipPreprocessor : IAttachmentPreprocessor
    {
        /// <inheritdoc/>
        public string OriginalFileName { get; set; } = "";

        /// <inheritdoc/>
        public string NewFileName => OriginalFileName + ".gz";

        /// <inheritdoc/>
        public bool HandleFile() => OriginalFileName.EndsWith(".txt", StringComparison.OrdinalIgnoreCase);

        /// <inheritdoc/>
        public byte[] Convert(byte[] data) {
            using var ms = new MemoryStream();
            // The GZipStream must be disposed before ToArray so that its last block and footer get
            // written. ToArray still works after the MemoryStream has been closed.
            using (var gz = new GZipStream(ms, CompressionLevel.Optimal)) gz.Write(data);
            return ms.ToArray();
        }
    }
}
