using Microsoft.EntityFrameworkCore;
using Talrenia.Attachments.Data;
using Talrenia.Common.EFCore;
using Talrenia.Common.Models;

namespace Talrenia.Attachments.Example
{
    /// <summary>The application's DbContext, handed to the library as <see cref="IDbContext"/> and <see cref="IAttachmentsDbContext{TKey}"/>.</summary>
    public class ExampleDbContext : DbContext, IDbContext, IAttachmentsDbContext<int>
    {
        /// <summary>Creates the context with the given options.</summary>
        public ExampleDbContext(DbContextOptions<ExampleDbContext> options) : base(options) { }

        /// <summary>The attachments.</summary>
        public DbSet<Attachment> Attachments => Set<Attachment>();

        /// <summary>The links between attachments and records.</summary>
        public DbSet<AttachmentLink> AttachmentLinks => Set<AttachmentLink>();

        /// <summary>
        /// The interface members are implemented explicitly so the library's names do not clash
        /// with the public sets. A new adapter is made on each access, and it wraps the same DbSet.
        /// </summary>
        IDbSet<IAttachment<int>> IAttachmentsDbContext<int>.Attachment => new DbSetAdapter<IAttachment<int>, Attachment>(Attachments);

        IDbSet<IAttachmentLink<int>> IAttachmentsDbContext<int>.AttachmentLink => new DbSetAdapter<IAttachmentLink<int>, AttachmentLink>(AttachmentLinks);
    }
}
