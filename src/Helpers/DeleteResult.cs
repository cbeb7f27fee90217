namespace Talrenia.Attachments.Common.Helpers
{
    public enum DeleteResult
    {
        /// <summary>
        /// El Attachment se eliminó completamente.
        /// </summary>
        Deleted,
        /// <summary>
        /// El Attachment no existe.
        /// </summary>
        NotFound,
        /// <summary>
        /// El Attachment se desvinculó del registro al que pertenecía (BaseRow=null), pero no se eliminó fisicamente.
        /// </summary>
        UnLinked,
    }
}
