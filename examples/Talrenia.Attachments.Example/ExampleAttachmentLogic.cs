using Talrenia.Attachments.Common.Helpers;
using Talrenia.Attachments.Data;

namespace Talrenia.Attachments.Example
{
    /// <summary>The application's attachment logic.</summary>
    public class ExampleAttachmentLogic : BaseAttachmentLogic<int>
    {
        /// <summary>Creates the logic on the given context, handler and dispatcher.</summary>
        public ExampleAttachmentLogic(IAttachmentsDbContext<int> db, IAttachments<int> attachments, IAttachmentDispatcher<int> attachmentDispatcher)
            : base(db, attachments, attachmentDispatcher) { }
    }
}
