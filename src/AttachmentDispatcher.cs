/*
 * Picks an attachment handler from the handlers registered in the service provider as
 * IAttachments<TKey>. Every lookup resolves the registered services again and returns the first
 * match, or null when none matches.
 */
using Microsoft.Extensions.DependencyInjection;
using Talrenia.Attachments.Data;
using Talrenia.Common.Models;

namespace Talrenia.Attachments.Common.Helpers;

public class AttachmentDispatcher<TKey> : IAttachmentDispatcher<TKey> where TKey : struct, IEquatable<TKey> {
    IAttachmentsDbContext<TKey> db;
    IServiceProvider serviceProvider;

    public AttachmentDispatcher(IAttachmentsDbContext<TKey> db, IServiceProvider serviceProvider) {
        this.db = db;
        this.serviceProvider = serviceProvider;
    }

    /// <inheritdoc/>
    public virtual List<IAttachments<TKey>> GetIAttachments() => serviceProvider.GetServices<IAttachments<TKey>>().ToList();

    /// <inheritdoc/>
    public virtual IAttachments<TKey>? GetIAttachments(string AttachmentLocation) => GetIAttachments().Where(a => a.AttachmentLocation == AttachmentLocation).FirstOrDefault();

    /// <inheritdoc/>
    public virtual IAttachments<TKey>? GetIAttachments(IAttachment<TKey> attachment) {
        // Resolving once lets both searches run over the same list of handler instances.
        var list = GetIAttachments();
        // A handler whose AttachmentLocation equals the attachment's wins. Only when none matches
        // is the first handler whose CanHandle accepts the attachment used, so a handler that
        // overrides CanHandle can still be chosen.
        return list.FirstOrDefault(a => a.AttachmentLocation == attachment.AttachmentLocation)
            ?? list.FirstOrDefault(a => a.CanHandle(attachment));
    }
}
