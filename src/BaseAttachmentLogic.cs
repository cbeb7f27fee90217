using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Talrenia.Attachments.Data;
using Talrenia.Common;
using Talrenia.Common.EFCore;
using Talrenia.Common.Models;

namespace Talrenia.Attachments.Common.Helpers
{
    /// <summary>
    /// Logic for uploading and deleting attachments linked to records
    /// </summary>
    public abstract class BaseAttachmentLogic<TKey> where TKey : struct, IEquatable<TKey> {

        readonly IAttachmentsDbContext<TKey> db;
        readonly IAttachments<TKey> attachments;
        readonly IAttachmentDispatcher<TKey> attachmentDispatcher;

        public BaseAttachmentLogic(
            IAttachmentsDbContext<TKey> db,
            IAttachments<TKey> attachments,
            IAttachmentDispatcher<TKey> attachmentDispatcher
            ) {
            this.db = db;
            this.attachments = attachments;
            this.attachmentDispatcher = attachmentDispatcher;
        }

        /// <summary>
        /// Gets the ContentDir subdirectory parameter based on RecordID and TableName.
        /// </summary>
        /// <param name="TableName">name of the table containing the parent record</param>
        /// <param name="RecordID">ID of the parent record</param>
        /// <returns>Subdirectory parameter to pass to <see cref="IAttachments{TKey}.UploadAsync(Stream, string, string, CancellationToken)"/></returns>
        public virtual string GetAttachmentSubdirectory(string TableName, TKey RecordID) {
            ArgumentNullException.ThrowIfNull(TableName, nameof(TableName));
            // For example, TableName "Orders" and RecordID 42 give "Orders/42" on Linux and
            // "Orders\42" on Windows.
            return $"{TableName}{Path.DirectorySeparatorChar}{RecordID}";
        }

        /// <summary>
        /// Uploads attachment and creates database record. The database record is created using the database execution strategy, so a retry does not upload the file again.
        /// </summary>
        /// <param name="RecordID">ID of the parent record</param>
        /// <param name="TableName">name of the table containing the parent record</param>
        /// <param name="file">Data stream of the uploaded file</param>
        /// <param name="FileName"></param>
        /// <param name="ContentType"></param>
        /// <returns>Key of the uploaded <see cref="IAttachment{TKey}"/></returns>
        public virtual async Task<TKey> UploadAttachment(TKey RecordID, string TableName, Stream file, string FileName, string ContentType) {
            // Checked before anything is uploaded, so a call with a bad argument stores no
            // content.
            ArgumentNullException.ThrowIfNull(TableName, nameof(TableName));
            ArgumentNullException.ThrowIfNull(file, nameof(file));
            ArgumentNullException.ThrowIfNull(FileName, nameof(FileName));
            string Subdirectory = GetAttachmentSubdirectory(TableName, RecordID);
            // The upload runs outside the execution strategy, so a retry repeats only the database
            // work below and not the upload.
            var uploadResult = await attachments.UploadAsync(file, FileName, Subdirectory);
            return await ((IDbContext)db).Database.CreateExecutionStrategy().ExecuteAsync(async () => {
                // The upload is expected to have created the Attachment row; First throws
                // InvalidOperationException if it did not.
                var a = db.Attachment.AsQueryable().Where(a => a.IDAttachment.Equals(uploadResult.IDAttachment)).First();
                a.FileType = ContentType;
                // FileType is saved before the link is created, in a separate SaveChanges call.
                await ((IDbContext)db).SaveChangesAsync();
                var link = db.AttachmentLink.New();
                link.RecordID = RecordID;
                link.TableName = TableName;
                link.AttachmentID = a.IDAttachment;
                db.AttachmentLink.Add(link);
                await ((IDbContext)db).SaveChangesAsync();

                return a.IDAttachment;
            });
        }

        /// <summary>
        /// Removes the link between the attachment and the parent record, and deletes the attachment content when no other links remain.
        /// </summary>
        /// <param name="idAttachment">ID of the attachment file</param>
        /// <param name="TableName">name of the table containing the parent record</param>
        /// <param name="RecordID">ID of the parent record</param>
        /// <returns>
        /// <see cref="DeleteResult.Deleted"/> Attachment file and/or data were successfully deleted,
        /// <see cref="DeleteResult.UnLinked"/> Attachment link was deleted, but file was not deleted since it's used by another record, and/or
        /// <see cref="DeleteResult.NotFound"/> The attachment file was not found.
        /// </returns>
        public virtual async Task<DeleteResult> DeleteAttachment(TKey idAttachment, string TableName, TKey RecordID) {
            var a = await this.db.Attachment.FindAsync(idAttachment);
            if (a is null) return DeleteResult.NotFound;

            // All links are loaded up front so the remaining count can be worked out in memory
            // after removal, without a second query.
            var links = db.AttachmentLink.AsQueryable().Where(l => l.AttachmentID.Equals(idAttachment)).ToList();
            var removeLinks = links.Where(l => l.TableName == TableName && l.RecordID.Equals(RecordID)).ToList();
            db.AttachmentLink.RemoveRange(removeLinks);
            await ((IDbContext)db).SaveChangesAsync();
            // Contains compares the entity instances loaded above, so the references match the
            // same objects.
            links.RemoveAll(removeLinks.Contains);

            // Content is deleted whenever no link from any table remains. That includes an
            // attachment that had no links at all, or where the requested link was not among them.
            if (links.Count == 0) {
                await attachments.DeleteAsync(a.IDAttachment);
                await ((IDbContext)db).SaveChangesAsync();
                return DeleteResult.Deleted;
            }

            await ((IDbContext)db).SaveChangesAsync();
            return DeleteResult.UnLinked;
        }
    }
}
