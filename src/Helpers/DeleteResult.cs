namespace Talrenia.Attachments.Common.Helpers
{
    /// <summary>
    /// The outcome of detaching an attachment from one record.
    /// </summary>
    public enum DeleteResult
    {
        /// <summary>
        /// The attachment was deleted completely.
        /// </summary>
        Deleted,
        /// <summary>
        /// The attachment does not exist.
        /// </summary>
        NotFound,
        /// <summary>
        /// The attachment was unlinked from the record it belonged to, but its file was not deleted.
        /// </summary>
        UnLinked,
    }
}
