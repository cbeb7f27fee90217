using Talrenia.Attachments.Common.Helpers.Preprocessors;

namespace Talrenia.Attachments.Common.Helpers;

/// <summary>Parameters for upload operation</summary>
public class UploadOptions {
    /// <inheritdoc cref="AbstractAttachments{TKey}.Preprocessors" />
    public bool DisablePreprocessors { get; set; }
}
