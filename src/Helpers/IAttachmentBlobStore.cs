using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Talrenia.Attachments.Common.Helpers
{
    /// <summary>
    /// Abstraction of a cloud blob / file storage.
    /// </summary>
    /// <remarks>
    /// This abstraction is intentionally lower level:
    /// it knows nothing of Attachments, EntityName, BaseRow, etc.
    /// It only works with bytes + paths.
    /// </remarks>
    public interface IAttachmentBlobStore
    {
        /// <summary>
        /// Downloads the content of the blob to a stream.
        /// </summary>
        Task<Stream> DownloadByPathAsync(string path, CancellationToken cancellationToken = default);

        /// <summary>
        /// Uploads / overwrites a blob.
        /// </summary>
        /// <param name="path">Destination path.</param>
        /// <param name="stream">Source of the content.</param>
        /// <param name="overwrite">If false and the blob already exists, throw an exception (depends on the implementation).</param>
        Task UploadByPathAsync(string path, Stream stream, bool overwrite = true, CancellationToken cancellationToken = default);

        /// <summary>
        /// Checks whether a blob exists at path.
        /// </summary>
        Task<bool> ExistsByPathAsync(string path, CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletes all blobs that start with the given prefix.
        /// </summary>
        Task DeleteByPrefixAsync(string prefix, CancellationToken cancellationToken = default);
    }
}
