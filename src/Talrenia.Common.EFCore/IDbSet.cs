namespace Talrenia.Common.EFCore
{
    /// <summary>A set of entities seen through the type <typeparamref name="T"/> that the entity class implements.</summary>
    public interface IDbSet<T> where T : class
    {
        /// <summary>Creates a new entity, not yet added to the set.</summary>
        T New();

        /// <summary>The set as a query.</summary>
        IQueryable<T> AsQueryable();

        /// <summary>Finds the entity with the given key, or null.</summary>
        ValueTask<T?> FindAsync(params object?[]? keyValues);

        /// <summary>Adds the entity to the set, to be inserted on save.</summary>
        void Add(T entity);

        /// <summary>Marks the entities to be deleted on save.</summary>
        void RemoveRange(IEnumerable<T> entities);
    }
}
