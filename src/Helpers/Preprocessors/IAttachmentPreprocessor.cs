/*
 * A converter that, once OriginalFileName is set, says whether it applies and transforms bytes.
 */
using System;

namespace Talrenia.Attachments.Common.Helpers.Preprocessors
{
    public interface IAttachmentPreprocessor
    {
        string OriginalFileName { get; set; }
        string NewFileName { get; }
        bool HandleFile();
        byte[] Convert(byte[] data);
    }
}
