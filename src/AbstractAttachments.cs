using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Talrenia.Common.Models;
using Talrenia.Attachments.Common.Helpers.Preprocessors;
using Talrenia.Attachments.Common.ViewModels;

namespace Talrenia.Attachments.Common.Helpers
{
    /// <summary>
    /// Settings handed to the AbstractAttachments constructor, which copies them once; later
    /// changes to this object do not reach the handler.
    /// </summary>
    public class AbstractAttachmentsOptions {
        /// <summary>Path to a placeholder image when attachment is unavailable</summary>
        public string UnavailableImagePath { get; set; }
    }

    /// <summary>A base class for all attachment handlers.</summary>
    public abstract class AbstractAttachments<TKey> : IAttachments<TKey> where TKey : struct, IEquatable<TKey>
    {
        /// <summary>The file preprocessors to be applied (by default during <see cref="UploadAsync(Stream,string,string,UploadOptions, CancellationToken)" />.</summary>
        public List<IAttachmentPreprocessor> Preprocessors { get; set; } = new();
        
        /// <summary><see cref="IAttachment{TKey}.AttachmentLocation"/> to check.</summary>
        public abstract string AttachmentLocation { get; }

        /// <inheritdoc/>
        public abstract Task<UploadResult<TKey>> CopyAsync(TKey IDAttachmentSource, string DestinationFileName, string DestinationSubdirectory);

        /// <inheritdoc/>
        public abstract Task DeleteAsync(TKey IDAttachment);

        /// <inheritdoc/>
        public abstract Task<Stream> DownloadStreamingAsync(TKey IDAttachment, bool ShowPlaceholder);

        /// <inheritdoc/>
        public abstract Task<UploadResult<TKey>> UploadAsync(Stream stream, string FileName, string Subdirectory, UploadOptions options, CancellationToken cancellationToken = default);

        /// <inheritdoc cref="AbstractAttachmentsOptions.UnavailableImagePath"/>
        public virtual string UnavailableImagePath { get; set; }

        /// <inheritdoc/>
        public AbstractAttachments(AbstractAttachmentsOptions options) {
            // options must not be null, or this throws NullReferenceException. The value is
            // copied, so it can be overridden later through the virtual property.
            UnavailableImagePath = options.UnavailableImagePath;
        }

        /// <inheritdoc/>
        public virtual bool CanHandle(IAttachment<TKey> attachment) => attachment.AttachmentLocation == AttachmentLocation;

        /// <summary>Download file content to byte array.</summary>
        /// <param name="IDAttachment">ID of requested attachment.</param>
        /// <param name="ShowPlaceholder">If true and specified attachment was not found, replace the content with a placeholder (<see cref="UnavailableImagePath"/>).</param>
        /// <returns>File content as byte[]</returns>
        public virtual async Task<byte[]> DownloadAsync(TKey IDAttachment, bool ShowPlaceholder) {
            // The whole content is held in memory twice for a moment, in the MemoryStream and in
            // the returned array.
            using var s = await DownloadStreamingAsync(IDAttachment, ShowPlaceholder);
            using var ms = new MemoryStream();
            await s.CopyToAsync(ms);
            return ms.ToArray();
        }

        /// <summary>Download file and save it in specified stream.</summary>
        /// <param name="IDAttachment">ID of requested attachment.</param>
        /// <param name="ShowPlaceholder">If true and specified attachment was not found, replace the content with a placeholder (<see cref="UnavailableImagePath"/>)</param>
        /// <param name="outputStream">stream where file content should be copied</param>
        public virtual async Task DownloadStreamingAsync(TKey IDAttachment, bool ShowPlaceholder, Stream outputStream) {
            using var s = await DownloadStreamingAsync(IDAttachment, ShowPlaceholder);
            // outputStream is neither disposed nor rewound; it is left positioned after the copied
            // data.
            await s.CopyToAsync(outputStream);
        }

        /// <summary>Download file and save it in specified local path.</summary>
        /// <param name="IDAttachment">ID of requested attachment.</param>
        /// <param name="path">Local path where file will be saved (will be overwritten if already exists).</param>
        public virtual async Task DownloadToPathAsync(TKey IDAttachment, string path) {
            using var s = await DownloadStreamingAsync(IDAttachment, ShowPlaceholder: false);
            // The file is opened only after the download stream was obtained, so a failed lookup
            // leaves any existing file at path untouched. FileMode.Create truncates an existing
            // file.
            using var fs = new FileStream(path, FileMode.Create);
            await s.CopyToAsync(fs);
        }

        /// <summary>Upload file.</summary>
        /// <param name="data">File content.</param>
        /// <param name="FileName">File name (will be used to generate <see cref="IAttachment{TKey}.StorageKey"/>)</param>
        /// <param name="Subdirectory">Indicates where to upload the file. See also <see cref="AttachmentViewModelBase{TKey}.Directory"/>.</param>
        /// <returns>The key of attachment that was uploaded.</returns>
        public virtual Task<UploadResult<TKey>> UploadAsync(byte[] data, string FileName, string? Subdirectory, CancellationToken cancellationToken = default) => UploadAsync(data, FileName, Subdirectory, null, cancellationToken);

        /// <summary>Upload file.</summary>
        /// <param name="data">File content.</param>
        /// <param name="FileName">File name (will be used to generate <see cref="IAttachment{TKey}.StorageKey"/>)</param>
        /// <param name="Subdirectory">Indicates where to upload the file. See also <see cref="AttachmentViewModelBase{TKey}.Directory"/>.</param>
        /// <param name="options">Optional processing options.</param>
        /// <returns>The key of attachment that was uploaded.</returns>
        public virtual async Task<UploadResult<TKey>> UploadAsync(byte[] data, string FileName, string? Subdirectory, UploadOptions? options, CancellationToken cancellationToken = default) {
            // The upload is awaited inside the using block so the MemoryStream is not disposed
            // while UploadAsync is still reading it.
            using var ms = new MemoryStream(data);
            return await UploadAsync(ms, FileName, Subdirectory, options, cancellationToken );
        }

        /// <summary>Upload file.</summary>
        /// <param name="stream">File content stream.</param>
        /// <param name="FileName">File name (will be used to generate <see cref="IAttachment{TKey}.StorageKey"/>)</param>
        /// <param name="Subdirectory">Indicates where to upload the file. See also <see cref="AttachmentViewModelBase{TKey}.Directory"/>.</param>
        /// <returns>The key of attachment that was uploaded.</returns>
        public virtual Task<UploadResult<TKey>> UploadAsync(Stream stream, string FileName, string Subdirectory, CancellationToken cancellationToken = default) => UploadAsync(stream, FileName, Subdirectory, null, cancellationToken);


        /// <inheritdoc/>
        public virtual async Task<bool> ExistsAsync(TKey IDAttachment) {
            try {
                // The stream is opened and disposed without being read. Any exception, including a
                // transient storage error, is reported as "does not exist".
                using var _ = await DownloadStreamingAsync(IDAttachment, ShowPlaceholder: false);
                return true;
            } catch { return false; }
        }

        #region Helpers ---------------------
        /// <summary>Apply all preprocessors to the uploaded file.</summary>
        /// <param name="stream">File content</param>
        /// <param name="FileName">Original file name</param>
        /// <returns>(new FileContent, new FileName)</returns>
        protected Task<(Stream s, string FileName)> ApplyPreprocessorsAsync(Stream stream, string FileName, CancellationToken cancellationToken = default) => ApplyPreprocessorsAsync(stream, FileName, null, cancellationToken);

        /// <inheritdoc cref="ApplyPreprocessorsAsync(Stream, string, CancellationToken)"/>
        /// <param name="options">Processing options (may be null).</param>
        protected async Task<(Stream s, string FileName)> ApplyPreprocessorsAsync(Stream stream, string FileName, UploadOptions? options, CancellationToken cancellationToken = default) {
            // With preprocessors disabled the caller's stream is returned as is, unread and at its
            // current position.
            if (options?.DisablePreprocessors == true) return (stream, FileName);

            // Content is buffered only when the first preprocessor accepts the file, so an upload
            // that no preprocessor handles is never copied into memory.
            byte[]? data = null;
            foreach(var p in Preprocessors) {
                // Set before HandleFile, so each preprocessor decides on the current name, which
                // an earlier preprocessor may already have changed. The order of Preprocessors
                // therefore matters: each one receives the previous one's output bytes and name.
                p.OriginalFileName = FileName;
                if(p.HandleFile()) {
                    if (data is null) {
                        using var ms = new MemoryStream();
                        await stream.CopyToAsync(ms, cancellationToken);
                        data = ms.ToArray();
                    }
                    data = p.Convert(data);
                    FileName = p.NewFileName;
                }
            }
            // When data is null the original stream is returned untouched. Otherwise the original
            // has been read to its end, and the caller gets a new MemoryStream at position 0 and
            // is responsible for disposing it.
            return (data is null) ? (stream, FileName) : (new MemoryStream(data), FileName);
        }

        /// <summary>
        /// The placeholder file is read from disk on every call, and nothing is cached.
        /// </summary>
        public virtual async Task<byte[]> UnavailableImageAsync() => await File.ReadAllBytesAsync(UnavailableImagePath);
        /// <summary>
        /// The caller owns and must dispose the returned stream.
        /// </summary>
        public virtual Stream UnavailableImageStreaming() => new FileStream(UnavailableImagePath, FileMode.Open, FileAccess.Read);
        #endregion
    }
}
