namespace Talrenia.Common.Models
{
    /// <summary>An attached file: its metadata and where its content is stored.</summary>
    public interface IAttachment<TKey> where TKey : struct, IEquatable<TKey>
    {
        /// <summary>Date the attachment was added.</summary>
        DateTime? AddDate { get; set; }
        /// <summary>User who added the attachment.</summary>
        string? AddUser { get; set; }
        /// <summary>Storage of the content; selects the handler (<c>AbstractAttachments{TKey}.AttachmentLocation</c>).</summary>
        string AttachmentLocation { get; set; }
        /// <summary>Code of the attachment type.</summary>
        string? AttachmentTypeCode { get; set; }
        /// <summary>Identifier of the content in the blob store.</summary>
        string? BlobId { get; set; }
        /// <summary>Date the attachment was last changed.</summary>
        DateTime? ChangeDate { get; set; }
        /// <summary>User who last changed the attachment.</summary>
        string? ChangeUser { get; set; }
        /// <summary>Description of the attachment.</summary>
        string? Description { get; set; }
        /// <summary>Subdirectory the file was uploaded to.</summary>
        string? Directory { get; set; }
        /// <summary>Name of the stored file.</summary>
        string? FileName { get; set; }
        /// <summary>Content type of the file.</summary>
        string? FileType { get; set; }
        /// <summary>Key of the attachment.</summary>
        TKey IDAttachment { get; set; }
        /// <summary>SHA-256 hash of the content.</summary>
        byte[]? SHA256 { get; set; }
        /// <summary>Key of the content in its storage, generated from the file name.</summary>
        string? StorageKey { get; set; }
    }
}
