using System;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// Lets a <see cref="CacheFacade"/> map keys and build the items that are not in the cache.
    /// </summary>
    public interface ICacheItemProcessor
    {
        /// <summary>
        /// Gives the key under which the item for <paramref name="key"/> is cached.
        /// </summary>
        string GetCacheKey(string key);

        /// <summary>
        /// The type a cached item must have; a cached item of another type is built again. Null accepts any type.
        /// </summary>
        Type OptionalItemType { get; }

        /// <summary>
        /// Builds the item when it is not in the cache.
        /// </summary>
        object ConstructItemIfNotInCache();
    }
}
