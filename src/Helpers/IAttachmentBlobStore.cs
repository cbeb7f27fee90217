using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Talrenia.Attachments.Common.Helpers
{
    /// <summary>
    /// Abstracción de un blob en la nube / file storage.
    /// </summary>
    /// <remarks>
    /// Esta abstracción es intencionalmente de más bajo nivel:
    /// no sabe de Attachments, EntityName, BaseRow, etc.
    /// Solo trabaja con bytes + paths.
    /// </remarks>
    public interface IAttachmentBlobStore
    {
        /// <summary>
        /// Descarga el contenido del blob hacia un stream.
        /// </summary>
        Task<Stream> DownloadByPathAsync(string path, CancellationToken cancellationToken = default);

        /// <summary>
        /// Sube / sobreescribe un blob.
        /// </summary>
        /// <param name="path">Ruta destino.</param>
        /// <param name="stream">Fuente del contenido.</param>
        /// <param name="overwrite">Si false y ya existe, lanzar excepción (depende de la implementación).</param>
        Task UploadByPathAsync(string path, Stream stream, bool overwrite = true, CancellationToken cancellationToken = default);

        /// <summary>
        /// Verifica si existe un blob en path.
        /// </summary>
        Task<bool> ExistsByPathAsync(string path, CancellationToken cancellationToken = default);

        /// <summary>
        /// Elimina todos los blobs que empiecen con un prefijo dado.
        /// </summary>
        Task DeleteByPrefixAsync(string prefix, CancellationToken cancellationToken = default);
    }
}
