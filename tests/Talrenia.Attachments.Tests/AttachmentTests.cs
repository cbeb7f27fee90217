/*
 * Integration tests of the example wiring against a private in-memory SQLite database. An extra
 * Legacy handler is registered ahead of the example's handler. A save interceptor plus a retrying
 * execution strategy simulates one transient failure. The constructor resolves the context, logic,
 * handler and dispatcher from one scope, so all of them share a single context. The tests cover
 * linking, argument checks, the three delete results, preprocessing, downloads, placeholders and
 * the dispatcher's order of choice.
 */
using System.IO.Compression;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.DependencyInjection;
using Talrenia.Attachments.Common.Helpers;
using Talrenia.Attachments.Common.ViewModels;
using Talrenia.Attachments.Example;
using Talrenia.Common.Models;
using Xunit;

namespace Talrenia.Attachments.Tests
{
    /// <summary>A second handler, registered before the example's, that accepts the files under "Legacy".</summary>
    public class LegacyAttachments : DatabaseAttachments
    {
        /// <summary>
        /// With empty options there is no placeholder path, unlike the example handler.
        /// </summary>
        public LegacyAttachments(ExampleDbContext db) : base(db, new AbstractAttachmentsOptions()) { }
        public override string AttachmentLocation => "Legacy";
        /// <summary>
        /// A null Directory gives false, because the comparison with true fails.
        /// </summary>
        public override bool CanHandle(IAttachment<int> attachment) => attachment.Directory?.StartsWith("Legacy") == true;
    }

    /// <summary>A retrying execution strategy that takes a <see cref="TimeoutException"/> as transient.</summary>
    public class RetryOnTimeout(ExecutionStrategyDependencies dependencies) : ExecutionStrategy(dependencies, 1, TimeSpan.Zero)
    {
        /// <summary>
        /// The arguments allow one retry with no delay, which is enough to get past the single
        /// failure from FailingSave.
        /// </summary>
        protected override bool ShouldRetryOn(Exception exception) => exception is TimeoutException;
    }

    /// <summary>Fails the save with the given number once, as a transient database failure.</summary>
    public class FailingSave : SaveChangesInterceptor
    {
        /// <summary>
        /// With the default 0, nothing ever fails, because the counter is at least 1 after each
        /// increment.
        /// </summary>
        public int FailAt;
        int saves;
        /// <summary>
        /// One instance is shared by every context from the provider, so the count runs across all
        /// saves and fails exactly once.
        /// </summary>
        public override ValueTask<InterceptionResult<int>> SavingChangesAsync(DbContextEventData eventData, InterceptionResult<int> result, CancellationToken cancellationToken = default) =>
            ++saves == FailAt ? throw new TimeoutException() : base.SavingChangesAsync(eventData, result, cancellationToken);
    }

    public class AttachmentTests : IDisposable
    {
        static readonly byte[] Data = [1, 2, 3, 4, 5];
        /// <summary>
        /// An in-memory SQLite database lives only while this connection stays open. Passing the
        /// connection itself keeps every context on the same database.
        /// </summary>
        readonly SqliteConnection connection = new("DataSource=:memory:");
        readonly ServiceProvider services;
        readonly ExampleDbContext db;
        readonly ExampleAttachmentLogic logic;
        readonly IAttachments<int> handler;
        readonly IAttachmentDispatcher<int> dispatcher;
        readonly FailingSave failingSave = new();

        public AttachmentTests() {
            connection.Open();
            // Registration order matters: Legacy comes first and the example's DatabaseAttachments
            // second.
            services = new ServiceCollection()
                .AddScoped<IAttachments<int>>(sp => new LegacyAttachments(sp.GetRequiredService<ExampleDbContext>()))
                .AddExampleAttachments(o => o.UseSqlite(connection, s => s.ExecutionStrategy(d => new RetryOnTimeout(d))).AddInterceptors(failingSave))
                .BuildServiceProvider();
            var scope = services.CreateScope().ServiceProvider;
            db = scope.GetRequiredService<ExampleDbContext>();
            db.Database.EnsureCreated();
            logic = scope.GetRequiredService<ExampleAttachmentLogic>();
            // Resolving a single service returns the last registration, so this is the
            // DatabaseAttachments instance.
            handler = scope.GetRequiredService<IAttachments<int>>();
            dispatcher = scope.GetRequiredService<IAttachmentDispatcher<int>>();
        }

        public void Dispose() {
            services.Dispose();
            connection.Dispose();
        }

        /// <summary>
        /// The ".bin" name skips GzipPreprocessor, so the stored bytes equal Data.
        /// </summary>
        Task<int> Attach(int RecordID) => logic.UploadAttachment(RecordID, "Orders", new MemoryStream(Data), "a.bin", "application/pdf");

        [Fact]
        public async Task UploadAttachment_StoresFileUnderRecordAndLinksIt() {
            failingSave.FailAt = 2; // the first save after the upload fails once and the execution strategy retries
            var id = await Attach(7);
            db.ChangeTracker.Clear();
            // Single throws on duplicates, so this also checks that the retried save did not
            // insert the row or link twice.
            var row = db.Attachments.Single();
            // The directory joins table name and record id with the platform separator, for
            // example "Orders/7" on Linux.
            Assert.Equal((id, $"Orders{Path.DirectorySeparatorChar}7", "a.bin", "application/pdf"), (row.IDAttachment, row.Directory, row.FileName, row.FileType));
            Assert.Equal(Data, row.Content);
            var link = db.AttachmentLinks.Single();
            Assert.Equal((7, "Orders", id), (link.RecordID, link.TableName, link.AttachmentID));
        }

        [Fact]
        public async Task UploadAttachment_NullArguments_Throw() {
            await Assert.ThrowsAsync<ArgumentNullException>(() => logic.UploadAttachment(1, null!, new MemoryStream(Data), "a.bin", "t"));
            await Assert.ThrowsAsync<ArgumentNullException>(() => logic.UploadAttachment(1, "Orders", null!, "a.bin", "t"));
            await Assert.ThrowsAsync<ArgumentNullException>(() => logic.UploadAttachment(1, "Orders", new MemoryStream(Data), null!, "t"));
            // No row remains after a failed argument check.
            Assert.Empty(db.Attachments);
        }

        [Fact]
        public async Task DeleteAttachment_NotFound_UnLinked_Deleted() {
            var id = await Attach(7);
            // A second link from record 8 keeps the attachment alive after record 7 lets go of it.
            db.AttachmentLinks.Add(new AttachmentLink { RecordID = 8, TableName = "Orders", AttachmentID = id });
            await db.SaveChangesAsync();

            Assert.Equal(DeleteResult.NotFound, await logic.DeleteAttachment(id + 1, "Orders", 7));
            // Record 8 still links the attachment, so only the link goes and the file remains.
            Assert.Equal(DeleteResult.UnLinked, await logic.DeleteAttachment(id, "Orders", 7));
            Assert.True(await handler.ExistsAsync(id));
            // Removing the last link deletes both the link and the attachment row.
            Assert.Equal(DeleteResult.Deleted, await logic.DeleteAttachment(id, "Orders", 8));
            Assert.Empty(db.AttachmentLinks);
            Assert.Empty(db.Attachments);
        }

        [Fact]
        public async Task UploadAsync_AppliesPreprocessor() {
            // "a.txt" triggers gzip, so the download returns compressed bytes that must be
            // decompressed to compare.
            var result = await handler.UploadAsync(Data, "a.txt", "Dir");
            Assert.Equal("a.txt.gz", result.FileName);
            using var gz = new GZipStream(new MemoryStream(await handler.DownloadAsync(result.IDAttachment, false)), CompressionMode.Decompress);
            using var ms = new MemoryStream();
            await gz.CopyToAsync(ms);
            Assert.Equal(Data, ms.ToArray());
        }

        [Fact]
        public async Task UploadAsync_DisabledOrUnhandled_StoresFileAsIs() {
            // DisablePreprocessors skips gzip even for ".txt"; ".bin" is never handled.
            var disabled = await handler.UploadAsync(Data, "a.txt", "Dir", new UploadOptions { DisablePreprocessors = true });
            var unhandled = await handler.UploadAsync(new MemoryStream(Data), "a.bin", "Dir");
            Assert.Equal(("a.txt", "a.bin"), (disabled.FileName, unhandled.FileName));
            Assert.Equal(Data, await handler.DownloadAsync(disabled.IDAttachment, false));
            Assert.Equal(Data, await handler.DownloadAsync(unhandled.IDAttachment, false));
        }

        [Fact]
        public async Task Download_GivesContent_OrPlaceholder() {
            var id = await Attach(7);
            Assert.Equal(Data, await handler.DownloadAsync(id, false));
            using var ms = new MemoryStream();
            await handler.DownloadStreamingAsync(id, false, ms);
            Assert.Equal(Data, ms.ToArray());
            var path = Path.GetTempFileName();
            await handler.DownloadToPathAsync(id, path);
            Assert.Equal(Data, File.ReadAllBytes(path));
            File.Delete(path);
            Assert.True(await handler.ExistsAsync(id));

            // This relies on placeholder.png existing in the test output directory.
            var placeholder = await handler.UnavailableImageAsync();
            Assert.NotEmpty(placeholder);
            // A missing id with ShowPlaceholder returns the placeholder bytes instead of throwing.
            Assert.Equal(placeholder, await handler.DownloadAsync(id + 1, ShowPlaceholder: true));
        }

        [Fact]
        public async Task Download_Missing_WithoutPlaceholder() {
            // Each test has its own empty database, so id 1 does not exist.
            Assert.False(await handler.ExistsAsync(1));
            await Assert.ThrowsAsync<FileNotFoundException>(() => handler.DownloadAsync(1, false));
        }

        [Fact]
        public async Task Dispatcher_PicksHandlerByLocation() {
            // Enumeration follows registration order.
            Assert.Equal(["Legacy", "Database"], dispatcher.GetIAttachments().Select(a => a.AttachmentLocation));
            Assert.Same(handler, dispatcher.GetIAttachments("Database"));
            await Attach(7);
            // The row's location "Database" picks the example handler even though Legacy is listed
            // first.
            Assert.Same(handler, dispatcher.GetIAttachments(db.Attachments.Single()));
        }

        [Fact]
        public void Dispatcher_LocationFirst_ThenCanHandle_ElseNull() {
            // A location match wins over CanHandle, so the Legacy directory is ignored here.
            Assert.Same(handler, dispatcher.GetIAttachments(new AttachmentViewModelBase<int> { AttachmentLocation = "Database", Directory = "Legacy/1" }));
            // With no location match, the first handler whose CanHandle accepts the attachment is
            // chosen.
            Assert.IsType<LegacyAttachments>(dispatcher.GetIAttachments(new AttachmentViewModelBase<int> { AttachmentLocation = "Old", Directory = "Legacy/1" }));
            Assert.Null(dispatcher.GetIAttachments(new AttachmentViewModelBase<int> { AttachmentLocation = "Old" }));
            // Lookup by name alone has no CanHandle fallback.
            Assert.Null(dispatcher.GetIAttachments("Nowhere"));
        }
    }
}
