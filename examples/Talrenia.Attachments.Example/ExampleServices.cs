using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Talrenia.Attachments.Common.Helpers;
using Talrenia.Attachments.Data;

namespace Talrenia.Attachments.Example
{
    /// <summary>Joins the application's classes to the library.</summary>
    public static class ExampleServices
    {
        /// <summary>Registers the context on the given database, the handler with its preprocessor, the dispatcher and the logic.</summary>
        public static IServiceCollection AddExampleAttachments(this IServiceCollection services, Action<DbContextOptionsBuilder> database) =>
            services.AddDbContext<ExampleDbContext>(database)
                .AddScoped<IAttachmentsDbContext<int>>(sp => sp.GetRequiredService<ExampleDbContext>())
                .AddScoped<IAttachments<int>>(sp => new DatabaseAttachments(sp.GetRequiredService<ExampleDbContext>(),
                    new AbstractAttachmentsOptions { UnavailableImagePath = Path.Combine(AppContext.BaseDirectory, "placeholder.png") }) {
                    // This adds to the list the handler already holds rather than replacing it.
                    // The handler shares the scoped context with IAttachmentsDbContext, so both
                    // see the same tracked changes. The placeholder is looked up beside the
                    // executable.
                    Preprocessors = { new GzipPreprocessor() }
                })
                .AddScoped<IAttachmentDispatcher<int>, AttachmentDispatcher<int>>()
                .AddScoped<ExampleAttachmentLogic>();
    }
}
