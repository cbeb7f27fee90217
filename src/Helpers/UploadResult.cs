/*
 * Carries what an upload reports back: the attachment id, the blob id and the file name.
 */
using System;

namespace Talrenia.Attachments.Common.Helpers
{
    public class UploadResult<TKey> where TKey : struct, IEquatable<TKey>
    {
        public TKey IDAttachment { get; set; }
        public string BlobId { get; set; }
        public string FileName { get; set; }
    }
}
