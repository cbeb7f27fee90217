namespace Talrenia.Common.Models
{
    /// <summary>Links an attachment to a record of any table.</summary>
    public interface IAttachmentLink<TKey> where TKey : struct, IEquatable<TKey>
    {
        /// <summary>ID of the parent record.</summary>
        TKey RecordID { get; set; }
        /// <summary>Name of the table containing the parent record.</summary>
        string TableName { get; set; }
        /// <summary>Key of the linked <see cref="IAttachment{TKey}"/>.</summary>
        TKey AttachmentID { get; set; }
    }
}
