using System.ComponentModel.DataAnnotations;
using Talrenia.Common.Models;

namespace Talrenia.Attachments.Example
{
    /// <summary>Links an <see cref="Attachment"/> to a record of any table.</summary>
    public class AttachmentLink : IAttachmentLink<int>
    {
        /// <summary>Key of the link.</summary>
        [Key]
        public int IDAttachmentLink { get; set; }
        /// <inheritdoc/>
        public int RecordID { get; set; }
        /// <inheritdoc/>
        public string TableName { get; set; } = "";
        /// <inheritdoc/>
        public int AttachmentID { get; set; }
    }
}
