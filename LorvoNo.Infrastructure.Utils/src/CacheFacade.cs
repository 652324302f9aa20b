/*
 * Wraps the process-wide HttpRuntime.Cache. Inserts use an absolute expiry given in seconds,
 * spread by a random offset so that items stored together do not all expire at once, and every
 * insert attaches a shared callback that logs removals at debug level. Get can go through an
 * ICacheItemProcessor that maps the key, checks the cached item's type, and builds and caches a
 * replacement when the item is missing or of the wrong type. The static factories return a
 * DesignTimeCacheFacade instead when RunningModeDetector reports design mode. All instances share
 * the one application cache, so Remove, enumeration and prefix removal reach entries stored by any
 * code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using System.IO;
using log4net;
using System.Reflection;

namespace LorvoNo.Infrastructure.Utils
{	
	public class CacheFacade : IEnumerable
	{				
		/// <summary>
		/// The log4net logger instance for the <see cref="CacheFacade"/> class.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// One static delegate is added to every item's removal callback, so each removal is logged
		/// whether or not the caller supplied its own callback.
		/// </summary>
		private static readonly CacheItemRemovedCallback cachedItemRemovedCallback = 
			new CacheItemRemovedCallback(CachedItemRemovedCallback);

		/// <summary>
		/// This is the absolute lifetime in seconds used by the Insert overloads that take no
		/// interval and by items rebuilt in InternalGet; 3600 is one hour.
		/// </summary>
		private int defaultCacheTime = 3600;
		/// <summary>
		/// When this is null, Get reads the cache directly with the key it was given.
		/// </summary>
		private ICacheItemProcessor cacheItemProcessor;

        /// <summary>
        /// 使用指定的缓存过期时间与缓存项处理器来构建一个新的缓存实例
        /// </summary>
        /// <param name="defaultCacheTime">缓存过期时间</param>
        /// <param name="cacheItemProcessor">缓存项处理器</param>
		protected CacheFacade(int defaultCacheTime, ICacheItemProcessor cacheItemProcessor)
		{
			this.defaultCacheTime = defaultCacheTime;
			this.cacheItemProcessor = cacheItemProcessor;
		}

        /// <summary>
        /// 返回缓存实例。
        /// </summary>
        /// <returns>缓存实例。</returns>
		public static CacheFacade GetCacheFacade()
		{
			// Outside design mode this gives a normal facade with a one-hour default and no
			// processor; in design mode it gives the design-time facade, which takes no cache
			// time.
			if(RunningModeDetector.RunningMode != RunningMode.Design)
				return new CacheFacade(3600, null);
			else
				return new DesignTimeCacheFacade(null);
		}

        /// <summary>
        /// 根据指定的缓存过期时间返回缓存实例。
        /// </summary>
        /// <param name="defaultCacheTime">缓存过期时间。</param>
        /// <returns>缓存实例。</returns>
		public static CacheFacade GetCacheFacade(int defaultCacheTime)
		{			
			if(RunningModeDetector.RunningMode != RunningMode.Design)
				return new CacheFacade(defaultCacheTime, null);
			else
				return new DesignTimeCacheFacade(null);
		}

        /// <summary>
        /// 根据指定的缓存配置处理器来返回缓存实例。
        /// </summary>
        /// <param name="defaultCacheTime">缓存默认过期时间。</param>
        /// <param name="cacheItemProcessor">缓存配置处理器。</param>
        /// <returns>缓存实例。</returns>
		public static CacheFacade GetCacheFacade(int defaultCacheTime, ICacheItemProcessor cacheItemProcessor)
		{
			// The processor is passed to either facade, but defaultCacheTime reaches only the
			// normal one.
			if(RunningModeDetector.RunningMode != RunningMode.Design)
				return new CacheFacade(defaultCacheTime, cacheItemProcessor);
			else
				return new DesignTimeCacheFacade(cacheItemProcessor);
		}

        /// <summary>
        /// 获取缓存的默认过期时间。
        /// </summary>
        /// <value>缓存的默认过期时间</value>
		public int DefaultCacheTime
		{
			get{ return this.defaultCacheTime; }
			// A new value affects later inserts only; items already cached keep the expiry
			// computed when they were inserted.
			set{ this.defaultCacheTime = value;}
		}

        /// <summary>
        /// 获取缓存自定义配置处理器，若为空，则 <see cref="Get"/>
        /// 方法将直接从 <see cref="HttpRuntime.Cache"/> 中取缓存项。
        /// </summary>
        /// <value>缓存项配置处理器。</value>
		public ICacheItemProcessor CacheItemProcessor
		{
			get{ return this.cacheItemProcessor; }
			set{ this.cacheItemProcessor = value;}
		}

        /// <summary>
        /// 使用参数的 key/value 向Cache中插入应用项。
        /// </summary>
        /// <param name="key">所插入的数据项的Key值，可重复。</param>
        /// <param name="value">数据项的值。</param>
		public void Insert(string key, object value)
		{
			// The shorter overloads fill in the default time, no dependencies, Normal priority and
			// no caller callback, and end in InternalInsert.
			Insert(key, value, null, defaultCacheTime );
		}

        /// <summary>
        /// 使用参数的 key/value/dependencies 向Cache中插入应用项。
        /// </summary>
        /// <param name="key">所插入的数据项的Key值，可重复。</param>
        /// <param name="value">数据项的值。</param>
        /// <param name="dependencies">
        /// 依赖的对象。当依赖的对象被修改时，Cache中的该应用项相应地需要被无效化。
        /// 通常，可以使用 <see cref="System.Web.Caching.CacheDependency"/> 来作为依赖的对象。
        /// </param>
		public void Insert(string key, object value, CacheDependency dependencies)
		{
			Insert(key, value, dependencies, defaultCacheTime );
		}

        /// <summary>
        /// 使用参数的 key/value/absoluteExpirationInterval 向Cache中插入应用项。
        /// </summary>
        /// <param name="key">所插入的数据项的Key值，可重复。</param>
        /// <param name="value">数据项的值。</param>
        /// <param name="dependencies">
        /// 依赖的对象。当依赖的对象被修改时，Cache中的该应用项相应地需要被无效化。
        /// 通常，可以使用 <see cref="System.Web.Caching.CacheDependency"/> 来作为依赖的对象。
        /// </param>
        /// <param name="absoluteExpirationInterval">绝对失效时间（以秒为单位）。</param>
		public void Insert(string key, object value, CacheDependency dependencies, int absoluteExpirationInterval)
		{
            Insert(key, value, dependencies, absoluteExpirationInterval, CacheItemPriority.Normal);       			
		}

        /// <summary>
        /// 使用参数的 key/value/absoluteExpirationInterval/priority 向Cache中插入应用项。
        /// </summary>
        /// <param name="key">所插入的数据项的Key值，可重复。</param>
        /// <param name="value">数据项的值。</param>
        /// <param name="dependencies">
        /// 依赖的对象。当依赖的对象被修改时，Cache中的该应用项相应地需要被无效化。
        /// 通常，可以使用 <see cref="System.Web.Caching.CacheDependency"/> 来作为依赖的对象。
        /// </param>
        /// <param name="absoluteExpirationInterval">绝对失效时间（以秒为单位）。</param>
        /// <param name="priority">缓存项优先级。</param>
		public void Insert(string key, object value, CacheDependency dependencies,
                           int absoluteExpirationInterval, CacheItemPriority priority)
		{
			InternalInsert(key, value, dependencies, absoluteExpirationInterval, priority, null);
		}

        /// <summary>
        /// 使用参数的 key/value/absoluteExpirationInterval/priority/callback 向Cache中插入应用项。
        /// </summary>
        /// <param name="key">所插入的数据项的Key值，可重复。</param>
        /// <param name="value">数据项的值。</param>
        /// <param name="dependencies">
        /// 依赖的对象。当依赖的对象被修改时，Cache中的该应用项相应地需要被无效化。
        /// 通常，可以使用 <see cref="System.Web.Caching.CacheDependency"/> 来作为依赖的对象。
        /// </param>
        /// <param name="absoluteExpirationInterval">绝对失效时间（以秒为单位）。</param>
        /// <param name="priority">缓存项优先级。</param>
        /// <param name="callback">回调方法。若在被缓存到Cache中的值当前处于活动状态时被从Cache中删除，则此方法被调用。</param>
		public virtual void Insert(string key, object value, CacheDependency dependencies,
		                 int absoluteExpirationInterval, CacheItemPriority priority, CacheItemRemovedCallback callback)
		{
			// This overload is virtual so a subclass can intercept the full-argument insert; the
			// shorter overloads call InternalInsert directly and do not pass through here.
			InternalInsert(key, value, dependencies, absoluteExpirationInterval, priority, callback);
		}

        /// <summary>
        /// 从Cache中移除某一应用项。
        /// </summary>
        /// <param name="key">应用项的键值。</param>
		public virtual void Remove(string key)
		{
            // The key goes straight to the application cache, without the processor's key mapping
            // that Get applies.
            HttpRuntime.Cache.Remove(key);
		}

        /// <summary>
        /// 从Cache中取某一特定应用项。
        /// </summary>
        /// <param name="key">应用项的键值。</param>
        /// <returns>返回 key 对应的项的值。</returns>
		public object Get(string key)
		{
			return InternalGet(key);
		}

        /// <summary>
        /// 移除当前缓存中所有带指定前缀的缓存项。
        /// </summary>
        /// <param name="prefixes">一组缓存项前缀。</param>
        public void RemoveAllWithPrefix(params string[] prefixes)
        {
            // Only the first prefix is checked for emptiness: a null array, an empty array or an
            // empty first prefix removes every entry in the application cache.
            bool removeAll = CollectionUtil.IsNullOrEmpty(prefixes) || String.IsNullOrEmpty(prefixes[0]);
            // Keys are copied into a list before any removal, so the cache is not changed while it
            // is being enumerated.
            List<string> keysToRemove = new List<string>();
            foreach (DictionaryEntry entry in this)
            {
                keysToRemove.Add((String)entry.Key);
            }
            if (removeAll)
            {
                for (int i = keysToRemove.Count-1; i >= 0; --i)
                    Remove(keysToRemove[i]);
            }
            else
            {
                if (prefixes.Length == 1)
                {
                    string onlyPrefix = prefixes[0];
                    for (int i = keysToRemove.Count-1; i >= 0; i--)
                    {
                        string origKey = keysToRemove[i];
                        // Matching ignores case under the current culture; for the prefix "user_",
                        // the key "USER_42" is removed.
                        if (origKey.StartsWith(onlyPrefix, StringComparison.CurrentCultureIgnoreCase))
                            this.Remove(origKey);
                    }

                }
                else
                {
                    
                    for (int i = keysToRemove.Count - 1; i >= 0; i--)
                    {
                        string origKey = keysToRemove[i];
                        // A key that matches several prefixes has Remove called once for each
                        // match.
                        for (int j = prefixes.Length - 1; j >= 0; --j)
                        {
                            if (origKey.StartsWith(prefixes[j], StringComparison.CurrentCultureIgnoreCase))
                                this.Remove(origKey);
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// 返回用于循环访问CacheEnumerator的枚举对象。
        /// </summary>
        /// <returns>System.Web.Caching.CacheEnumerator对象，它是针对当前缓存的键的枚举数。</returns>
        public IDictionaryEnumerator GetEnumerator()
        {
            // This enumerates every entry of the application cache, not only the entries inserted
            // through this facade.
            return HttpRuntime.Cache.GetEnumerator();
        }

        /// <summary>
        /// CacheFacade在依赖关系中使用，require绝对物理路径。
        /// </summary>
        public string GetFileNameForDependency(string fileName)
        {
            // Inside a web request a relative name is mapped under the application; elsewhere it
            // is resolved against the current directory.
            if (HttpContext.Current != null)
                return Path.IsPathRooted(fileName) ? fileName : HttpContext.Current.Server.MapPath(fileName);
            if (!Path.IsPathRooted(fileName))
                fileName = Path.GetFullPath(fileName);
            return fileName;
        }

        /// <summary>
        /// 返回循环访问集合Cache的枚举数，与 GetEnumerator()方法返回类型一致。（为了满足非泛型集合接口）
        /// </summary>
        /// <returns>一个对象，它可用于循环访问当前对象的 CacheEnumerator。</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return HttpRuntime.Cache.GetEnumerator();
        }

        /// <summary>
        /// 将项插入到缓存中。
        /// 添加和删除项也将触发指定的 <see cref="T:System.Web.Caching.CacheItemRemovedCallback">CacheItemRemovedCallback</see>委托的 onRemoveCallback 参数。
        /// </summary>
        /// <param name="key">用于引用该项的缓存键。</param>
        /// <param name="item">要添加到缓存中的项。</param>
        /// <param name="dependencies">该项的文件依赖项或缓存键依赖项。当任何依赖项更改时，该对象即无效，并从缓存中移除。如果没有依赖项，则此参数包含 null。</param>
        /// <param name="absoluteExpirationInterval">绝对失效时间（以秒为单位）。</param>        
        /// <param name="priority">
        /// <see cref="T:System.Web.Caching.CacheItemPriority">CacheItemPriority</see>，与缓存中已存储的其他项相比，它表示项的相对成本。
        /// 缓存在逐出项（当服务器上的内存不足时）时使用此值。具有较低成本的项在具有较高成本的项之前被从缓存中移除。
        /// </param>
        /// <param name="callback">
        /// 一个<see cref="T:System.Web.Caching.CacheItemRemovedCallback">CacheItemRemovedCallback</see>委托，
        /// 将包含在从缓存中移除对象之前通知应用程序的方法。如果没有委托，则此参数包含 null。
        /// </param>
        protected virtual void InternalInsert(string key, object item, CacheDependency dependencies, 
                            int absoluteExpirationInterval, CacheItemPriority priority, CacheItemRemovedCallback callback)
		{
            DateTime absoluteExpiration;
            // A caller's callback is combined with the logging delegate, so the caller's method
            // runs first and the log entry follows.
            if (callback == null)
                callback = cachedItemRemovedCallback;
            else
                callback += cachedItemRemovedCallback;
           // Expiry is measured from local DateTime.Now with no sliding expiration, so reading an
           // item never extends its life.
           absoluteExpiration =  DateTime.Now.AddSeconds(absoluteExpirationInterval);
           absoluteExpiration = ScatterAbsoluteExpiration(absoluteExpiration);
           HttpRuntime.Cache.Insert(key, item, dependencies, absoluteExpiration,
                                    System.Web.Caching.Cache.NoSlidingExpiration, priority, callback);

           if (log.IsInfoEnabled)
           {
               log.InfoFormat("Key: '{0}' ItemType: '{1}' will be expired at '{2}', CachedItemPriority is '{3}'. ",
                               key, item.GetType(), absoluteExpiration, priority);
           }
		}
		
        /// <summary>
        /// 从Cache中取某一特定应用项。
        /// </summary>
        /// <param name="key">应用项的键值。</param>
        /// <returns>返回 key 对应的应用项的值。</returns>
		protected virtual object InternalGet(string key)
		{
            object item;
            // Without a processor, the key is used as given and a miss returns null with no
            // rebuild.
            if (cacheItemProcessor == null)
                return HttpRuntime.Cache[key];
            
            // From here on, the mapped key is used both for the lookup and for the rebuilt insert.
            key = cacheItemProcessor.GetCacheKey(key);

            item = HttpRuntime.Cache[key];
            // A cached item is returned only if it is present and, when OptionalItemType is set,
            // of exactly that type; a subclass instance does not match because the types are
            // compared for equality.
            if (item != null)
                if (cacheItemProcessor.OptionalItemType == null || item.GetType() == cacheItemProcessor.OptionalItemType)
                    return item;
            // On a miss or a type mismatch, the processor builds a new item, which replaces the
            // entry under the same key with the default lifetime, Normal priority and no
            // dependency.
            item = cacheItemProcessor.ConstructItemIfNotInCache();
            this.InternalInsert(key, item, null, defaultCacheTime, CacheItemPriority.Normal, null);
            return item;
		}

		/// <summary>
		/// This is shared by all inserts; it only writes a debug line and never re-inserts the
		/// item.
		/// </summary>
		private static void CachedItemRemovedCallback(string key, object item, CacheItemRemovedReason removedReason)
		{
            if(log.IsDebugEnabled)
			    log.DebugFormat("Key:{0} ItemType:{1} will be removed for reason '{2}'. ", key, item.GetType(), removedReason);
		}

		private static DateTime ScatterAbsoluteExpiration(DateTime time)
		{
			TimeSpan betweenNowandSuggestedDeadline = time - DateTime.Now;
			// This counts the whole minutes left, which is just under the requested interval
			// because DateTime.Now is read again here; an interval under one minute gives 0 and
			// gets no scatter at all.
			int minutes = (int) betweenNowandSuggestedDeadline.TotalMinutes;
			if (minutes > 0)
			{
				// 按过期时间的对数确定偏移范围，使缓存项不会在同一时间集中到期
				int exponentValue = (int)Math.Log(minutes, 2);  // 如过期时间为120分，Log2(120) = 6.9，取整为6，到期时间在[-6,6)分钟之间偏移
				// The generator is seeded from a new Guid's hash, so inserts made at the same
				// instant still draw different offsets.
				Random rnd = new Random(Guid.NewGuid().GetHashCode());
                // Random.Next excludes its upper bound; for a 3600-second insert, minutes is 59
                // and log2 gives 5, so the minute offset falls in [-5,4]. When minutes is 1,
                // exponentValue is 0 and only the seconds offset applies.
                int offsetMinutes = rnd.Next(-exponentValue, exponentValue);
				int offsetSeconds = rnd.Next(-30, 30);   // 再在[-30,30)秒之间偏移
				return time.AddMinutes(offsetMinutes).AddSeconds(offsetSeconds);
			}
			return time;
		}
	}
}
