using Microsoft.EntityFrameworkCore;

namespace Talrenia.Common.EFCore
{
    /// <summary>An <see cref="IDbSet{T}"/> over an EF Core <see cref="DbSet{TEntity}"/>.</summary>
    public class DbSetAdapter<T, TEntity> : IDbSet<T> where T : class where TEntity : class, T, new()
    {
        /// <summary>
        /// Add and RemoveRange cast back to TEntity, so only TEntity instances, such as those from
        /// New, may be passed. Any other implementation of T throws InvalidCastException.
        /// </summary>
        readonly DbSet<TEntity> set;

        /// <summary>Wraps the given set.</summary>
        public DbSetAdapter(DbSet<TEntity> set) {
            this.set = set;
        }

        /// <inheritdoc/>
        public T New() => new TEntity();

        /// <inheritdoc/>
        public IQueryable<T> AsQueryable() => set;

        /// <inheritdoc/>
        public async ValueTask<T?> FindAsync(params object?[]? keyValues) => await set.FindAsync(keyValues);

        /// <inheritdoc/>
        public void Add(T entity) => set.Add((TEntity)entity);

        /// <inheritdoc/>
        public void RemoveRange(IEnumerable<T> entities) => set.RemoveRange(entities.Cast<TEntity>());
    }
}
