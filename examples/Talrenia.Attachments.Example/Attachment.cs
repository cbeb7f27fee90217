using Microsoft.EntityFrameworkCore;
using Talrenia.Attachments.Common.ViewModels;

namespace Talrenia.Attachments.Example
{
    /// <summary>An attachment row; <see cref="DatabaseAttachments"/> keeps the file content in it.</summary>
    [PrimaryKey(nameof(IDAttachment))]
    public class Attachment : AttachmentViewModelBase<int>
    {
        /// <summary>File content.</summary>
        public byte[]? Content { get; set; }
    }
}
