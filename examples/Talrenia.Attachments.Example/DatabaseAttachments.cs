/*
 * Keeps each attachment's file content as a byte array in its own Attachment row through the EF
 * Core context, with no file or blob store. Uploads run the stream through the base class's
 * ApplyPreprocessorsAsync, buffer the result in memory and insert a row through SaveAsync, which
 * CopyAsync also uses. Downloads read the row back and wrap its bytes in a MemoryStream. Every
 * write method calls SaveChangesAsync itself, so each upload, copy or delete is committed at once.
 * Each row is stamped with the location "Database", and the dispatcher maps rows with that
 * location back to this handler.
 */
using Talrenia.Attachments.Common.Helpers;

namespace Talrenia.Attachments.Example
{
    /// <summary>An attachment handler that keeps the file content in the <see cref="Attachment"/> row.</summary>
    public class DatabaseAttachments : AbstractAttachments<int>
    {
        /// <summary>
        /// Pending changes that other code added to this same context are committed too when this
        /// handler calls SaveChangesAsync.
        /// </summary>
        readonly ExampleDbContext db;

        /// <summary>Creates the handler on the given context.</summary>
        public DatabaseAttachments(ExampleDbContext db, AbstractAttachmentsOptions options) : base(options) {
            this.db = db;
        }

        /// <inheritdoc/>
        public override string AttachmentLocation => "Database";

        /// <inheritdoc/>
        public override async Task<UploadResult<int>> UploadAsync(Stream stream, string FileName, string Subdirectory, UploadOptions options, CancellationToken cancellationToken = default) {
            // Preprocessors may replace both the stream and the name, and the returned name is the
            // one stored; for example, "a.txt" comes back as "a.txt.gz" with gzipped bytes.
            var (s, name) = await ApplyPreprocessorsAsync(stream, FileName, options, cancellationToken);
            // The whole content is buffered, because the row holds it as a single byte array.
            using var ms = new MemoryStream();
            await s.CopyToAsync(ms, cancellationToken);
            return await SaveAsync(name, Subdirectory, ms.ToArray(), cancellationToken);
        }

        /// <inheritdoc/>
        public override async Task<UploadResult<int>> CopyAsync(int IDAttachmentSource, string DestinationFileName, string DestinationSubdirectory) {
            // The source's bytes go into a new row under the new name and directory, without
            // preprocessors, and the source row is left as it is.
            var source = await db.Attachments.FindAsync(IDAttachmentSource) ?? throw new FileNotFoundException($"Attachment {IDAttachmentSource} not found.");
            return await SaveAsync(DestinationFileName, DestinationSubdirectory, source.Content);
        }

        /// <inheritdoc/>
        public override async Task DeleteAsync(int IDAttachment) {
            var a = await db.Attachments.FindAsync(IDAttachment);
            // A missing id is a silent no-op rather than an error; this method only removes the
            // row and leaves link rows alone.
            if (a is null) return;
            db.Attachments.Remove(a);
            await db.SaveChangesAsync();
        }

        /// <inheritdoc/>
        public override async Task<Stream> DownloadStreamingAsync(int IDAttachment, bool ShowPlaceholder) {
            var a = await db.Attachments.FindAsync(IDAttachment);
            // A row whose Content is null counts as unavailable, just like a missing row.
            if (a?.Content is not null) return new MemoryStream(a.Content);
            if (ShowPlaceholder) return UnavailableImageStreaming();
            throw new FileNotFoundException($"Attachment {IDAttachment} not found.");
        }

        /// <summary>
        /// The key is read only after SaveChangesAsync, because the database assigns it on insert.
        /// CopyAsync passes no token, so its save cannot be cancelled.
        /// </summary>
        async Task<UploadResult<int>> SaveAsync(string FileName, string Subdirectory, byte[]? content, CancellationToken cancellationToken = default) {
            var a = new Attachment { AttachmentLocation = AttachmentLocation, Directory = Subdirectory, FileName = FileName, Content = content };
            db.Attachments.Add(a);
            await db.SaveChangesAsync(cancellationToken);
            return new UploadResult<int> { IDAttachment = a.IDAttachment, FileName = FileName };
        }
    }
}
