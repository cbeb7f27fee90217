/*
 * Console demo of the whole flow on the SQLite file attachments.db. It uploads each command-line
 * file as an attachment of record 1 in "Orders", reads the row back to show the stored name, type
 * and handler, and downloads the file into "downloads". It then detaches every id, detaches the
 * first one again, and downloads that id with the placeholder allowed. All services come from one
 * scope, so db, logic and the handler share one context.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Talrenia.Attachments.Common.Helpers;
using Talrenia.Attachments.Example;

// Attaches each file given on the command line to record 1 of the table "Orders", downloads it, then detaches it.
using var services = new ServiceCollection().AddExampleAttachments(o => o.UseSqlite("Data Source=attachments.db")).BuildServiceProvider();
using var scope = services.CreateScope();
var db = scope.ServiceProvider.GetRequiredService<ExampleDbContext>();
// This creates the tables only when the database does not exist yet.
db.Database.EnsureCreated();
var logic = scope.ServiceProvider.GetRequiredService<ExampleAttachmentLogic>();
var dispatcher = scope.ServiceProvider.GetRequiredService<IAttachmentDispatcher<int>>();
var output = Directory.CreateDirectory("downloads").FullName;

var ids = new List<int>();
foreach (var file in args) {
    using var stream = File.OpenRead(file);
    // Every file gets the same content type. Files ending in ".txt" pass through GzipPreprocessor,
    // so they are stored as ".gz".
    var id = await logic.UploadAttachment(1, "Orders", stream, Path.GetFileName(file), "application/octet-stream");
    var row = (await db.Attachments.FindAsync(id))!;
    var handler = dispatcher.GetIAttachments(row);
    Console.WriteLine($"{file}: id {id}, stored as {row.FileName}, FileType {row.FileType}, handler {handler.AttachmentLocation}");
    // The download path uses the stored name, so a text file lands as "name.txt.gz" with its
    // compressed bytes.
    var path = Path.Combine(output, row.FileName!);
    await handler.DownloadToPathAsync(id, path);
    Console.WriteLine($"downloaded to {path}: {new FileInfo(path).Length} bytes");
    ids.Add(id);
}
foreach (var id in ids) Console.WriteLine($"detach {id}: {await logic.DeleteAttachment(id, "Orders", 1)}");
if (ids.Count > 0) {
    Console.WriteLine($"detach {ids[0]} again: {await logic.DeleteAttachment(ids[0], "Orders", 1)}");
    // The row is gone by now, so the lookup goes by location name rather than by row. The handler
    // then returns the placeholder.png image from the application's base directory.
    var placeholder = await dispatcher.GetIAttachments("Database").DownloadAsync(ids[0], ShowPlaceholder: true);
    Console.WriteLine($"download {ids[0]} with placeholder: {placeholder.Length} bytes");
}
