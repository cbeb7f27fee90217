using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Talrenia.Common.EFCore
{
    /// <summary>The members of an EF Core DbContext that the library uses; a DbContext meets it by naming it.</summary>
    public interface IDbContext
    {
        /// <summary>The database of the context.</summary>
        DatabaseFacade Database { get; }

        /// <summary>Saves all changes made in the context to the database.</summary>
        Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
    }
}
