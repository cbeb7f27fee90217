/*
 * Holds an attachment's stored fields as a plain model with settable properties. Because it
 * implements IAttachment<TKey>, it can be passed anywhere that interface is taken, such as to a
 * handler's CanHandle or to the dispatcher's lookup by attachment.
 */
using Talrenia.Common.Models;

namespace Talrenia.Attachments.Common.ViewModels
{
    /// <summary>
    /// Each member is an auto-property with no checks. AttachmentLocation is the only string
    /// declared non-nullable, and the dispatcher compares it with each handler's AttachmentLocation
    /// to pick one.
    /// </summary>
    public class AttachmentViewModelBase<TKey> : IAttachment<TKey> where TKey : struct, IEquatable<TKey>
    {
        /// <inheritdoc/>
        public DateTime? AddDate { get; set; }
        /// <inheritdoc/>
        public string? AddUser { get; set; }
        /// <inheritdoc/>
        public string AttachmentLocation { get; set; }
        /// <inheritdoc/>
        public string? AttachmentTypeCode { get; set; }
        /// <inheritdoc/>
        public string? BlobId { get; set; }
        /// <inheritdoc/>
        public DateTime? ChangeDate { get; set; }
        /// <inheritdoc/>
        public string? ChangeUser { get; set; }
        /// <inheritdoc/>
        public string? Description { get; set; }
        /// <inheritdoc/>
        public string? Directory { get; set; }
        /// <inheritdoc/>
        public string? FileName { get; set; }
        /// <inheritdoc/>
        public string? FileType { get; set; }
        /// <inheritdoc/>
        public TKey IDAttachment { get; set; }
        /// <inheritdoc/>
        public byte[]? SHA256 { get; set; }
        /// <inheritdoc/>
        public string? StorageKey { get; set; }
    }
}
