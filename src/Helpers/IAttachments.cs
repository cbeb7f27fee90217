/*
 * Declares the contract for one attachment storage handler, which downloads, uploads, copies,
 * checks and deletes attachments by their TKey id. Downloads take a ShowPlaceholder flag, and
 * UnavailableImagePath and UnavailableImageAsync expose the placeholder image. Uploads and copies
 * return an UploadResult, and the Preprocessors list is exposed so conversions can be attached to
 * the handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Talrenia.Attachments.Common.Helpers.Preprocessors;
using Talrenia.Common.Models;

namespace Talrenia.Attachments.Common.Helpers
{
    /// <summary>
    /// Base logic: IAttachment record ↔ physical blob.
    /// IAttachments should not be used directly. This service holds the base routines for using the multiple
    /// implementations
    /// </summary>
    public interface IAttachments<TKey>
    where TKey : struct, IEquatable<TKey>
    {
        string UnavailableImagePath { get; set; }
        string AttachmentLocation { get; }

        /// <summary>
        /// Tests whether this handler accepts the given attachment record.
        /// </summary>
        bool CanHandle(IAttachment<TKey> attachment);

        Task<byte[]> DownloadAsync(TKey IDAttachment, bool ShowPlaceholder);
        /// <summary>
        /// One streaming overload writes into a stream the caller supplies, and the other returns a
        /// stream for the caller to read.
        /// </summary>
        Task DownloadStreamingAsync(TKey IDAttachment, bool ShowPlaceholder, Stream outputStream);
        Task<Stream> DownloadStreamingAsync(TKey IDAttachment, bool ShowPlaceholder);
        Task DownloadToPathAsync(TKey IDAttachment, string path);
        Task<UploadResult<TKey>> UploadAsync(byte[] data, string FileName, string Subdirectory, CancellationToken cancellationToken = default);
        /// <summary>
        /// Overloads taking UploadOptions let a caller pass extra upload settings, and the
        /// byte-array and stream forms otherwise match.
        /// </summary>
        Task<UploadResult<TKey>> UploadAsync(byte[] data, string FileName, string Subdirectory, UploadOptions options, CancellationToken cancellationToken = default);
        Task<UploadResult<TKey>> UploadAsync(Stream stream, string FileName, string Subdirectory, CancellationToken cancellationToken = default);
        Task<UploadResult<TKey>> UploadAsync(Stream stream, string FileName, string Subdirectory, UploadOptions options, CancellationToken cancellationToken = default);
        Task<bool> ExistsAsync(TKey IDAttachment);
        Task<byte[]> UnavailableImageAsync();
        Task DeleteAsync(TKey IDAttachment);
        Task<UploadResult<TKey>> CopyAsync(TKey IDAttachmentSource, string DestinationFileName, string DestinationSubdirectory);
        /// <summary>
        /// The list is settable, so it can be replaced after the handler is built.
        /// </summary>
        List<IAttachmentPreprocessor> Preprocessors { get; set; }
    }
}
