/*
 * Declares a lookup that returns every attachment handler, or picks one for a given attachment
 * record or location string.
 */
using System;
using System.Collections.Generic;
using Talrenia.Common.Models;

namespace Talrenia.Attachments.Common.Helpers
{
    public interface IAttachmentDispatcher<TKey> where TKey : struct, IEquatable<TKey>
    {
        List<IAttachments<TKey>> GetIAttachments();
        IAttachments<TKey> GetIAttachments(IAttachment<TKey> attachment);
        IAttachments<TKey> GetIAttachments(string AttachmentLocation);
    }
}
