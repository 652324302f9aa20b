using System.Web.Caching;

namespace LorvoNo.Infrastructure.Utils
{
	/// <summary>
	/// Cache facade for design-time environment - doesn't caches anything.
	/// </summary>
	public class DesignTimeCacheFacade : CacheFacade
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DesignTimeCacheFacade(ICacheItemProcessor cacheItemProcessor)
			: base(0, cacheItemProcessor)
		{
		}

		/// <summary>
		/// Inserts item into cache. Does nothing for this cache facade.
		/// </summary>
		protected override void InternalInsert(string key, object item, CacheDependency dependencies, int absoluteExpirationInterval, CacheItemPriority priority, CacheItemRemovedCallback callback)
		{
			return;
		}

		/// <summary>
		/// Gets item from cache. 
		/// </summary>
		/// <returns>
		/// In this cache facade returns value provided by cache item processor.
		/// </returns>
		protected override object InternalGet(string key)
		{
			// Every Get builds the item again, so each call may produce a new instance.
			if (this.CacheItemProcessor != null)
				return this.CacheItemProcessor.ConstructItemIfNotInCache();

			return null;
		}

		/// <summary>
		/// Removes an item from cache. Does nothing for this cache facade.
		/// </summary>
		public override void Remove(string key)
		{
			return;
		}
	}
}
