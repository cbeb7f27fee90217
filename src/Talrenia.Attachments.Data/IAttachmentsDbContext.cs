using Talrenia.Common.EFCore;
using Talrenia.Common.Models;

namespace Talrenia.Attachments.Data
{
    /// <summary>The attachment sets of the application's DbContext.</summary>
    public interface IAttachmentsDbContext<TKey> where TKey : struct, IEquatable<TKey>
    {
        /// <summary>The attachments.</summary>
        IDbSet<IAttachment<TKey>> Attachment { get; }

        /// <summary>The links between attachments and records.</summary>
        IDbSet<IAttachmentLink<TKey>> AttachmentLink { get; }
    }
}
