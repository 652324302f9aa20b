using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading;

namespace LorvoNo.Infrastructure.Utils
{
    /// <summary>
    /// 使用栈来实现的类型固定的线程池。
    /// </summary>
    /// <typeparam name="T">池内对象的类型。</typeparam>
    /// <remarks>
    /// <para>推荐使用配置文件中的键InitialCapacity和MaxCapacity来设置初始池对象数量和池对象的最大数量。
    /// 可为每种具体的类型设置单独的参数，只需在键前加上类型名和一个下划线，如：
    /// <c>MyObject_InitialCapacity</c>。在获取池对象的数量时会首先尝试该项参数是否存在，
    /// 若配置文件中不存在，则使用通用参数。</para>
    /// <para>不建议继承该类来实现一个线程池，但可以使用该特性。</para>
    /// </remarks>
    public abstract class ObjectPool<T>
    {
        /// <summary>
        /// 设置初始化池的大小；
        /// </summary>
        public static readonly string Setting_InitialCapacity = "InitialCapacity";

        /// <summary>
        /// 设置池的最大大小；
        /// </summary>
        public static readonly string Setting_MaxCapacity = "MaxCapacity";

        /// <summary>
        /// 创建对象时调用；
        /// </summary>
        protected abstract T Create();

        /// <summary>
        /// 获取对象时调用，用于验证该对象是否可用；
        /// </summary>
        /// <param name="o">要验证的对象；</param>
        protected abstract bool Validate(T o);

        /// <summary>
        /// 初始化ObjectPool类的新实例；
        /// </summary>
        protected ObjectPool() : this(0, 0)
        {
        }

        /// <summary>
        /// 获取默认值。
        /// </summary>
        /// <param name="type">当前对象的类型；</param>
        /// <param name="setting">配置文件中的键名，如：<c>InitialCapacity</c>；</param>
        /// <param name="defaultValue">该参数的默认值；</param>
        /// <remarks>
        /// 将类型名和配置文件中的键名拼接起来并从配置文件中获取该项参数，
        /// 若参数不存在则返回defaultValue。如：<c>ObjectPool&lt;Object&gt;</c>中，
        /// <c>InitialCapacity</c>的默认可设置为如下的配置：<code>
        /// &lt;appSettings&gt;
        ///     &lt;add key="Object_InitialCapacity" value=""/&gt;
        /// &lt;/appSettings&gt;
        /// </code>
        /// </remarks>
        protected static int GetDefault(Type type, string setting, int defaultValue)
        {
            // The key is the type's short Name plus an underscore and the setting, without the
            // namespace. For example, Object and InitialCapacity give Object_InitialCapacity.
            return ParseHelper.ParseToInt32(
                ConfigurationManager.AppSettings[String.Format("{0}_{1}", type.Name, setting)],
                defaultValue);
        }

        /// <summary>
        /// 初始化ObjectPool类的新实例；
        /// </summary>
        /// <param name="initialCapacity">初始化时的线程池大小；</param>
        /// <param name="maxCapacity">线程池最大的大小；</param>
        protected ObjectPool(int initialCapacity, int maxCapacity)
        {
            // A maxCapacity of 0 or less is stored as 0, which means the pool has no upper bound
            // and Get never waits.
            this.maxCapacity = Math.Max(0, maxCapacity);
            // Clamps the initial count to the range 0 to maxCapacity, or 0 to int.MaxValue when
            // unbounded. For example, (10, 4) gives 4 and (-3, 0) gives 0.
            this.initialCapacity = Math.Min(Math.Max(0, initialCapacity), this.maxCapacity > 0 ? this.maxCapacity : int.MaxValue);

            // The lists are only pre-sized to initialCapacity, so they still grow past it when the
            // pool is unbounded.
            this.freeQueue = new List<T>(this.initialCapacity);
            this.busyCollection = new List<T>(this.initialCapacity);

            // This runs inside the base constructor, so Create and Validate are called before the
            // derived constructor body has run. They must not rely on state that the derived
            // constructor sets.
            this.Resize(this.initialCapacity); // ensure capacity
        }

        /// <summary>
        /// Guards both lists and serves as the monitor for Wait and Pulse, so every access to the
        /// lists must hold it.
        /// </summary>
        private readonly object lockObject = new object();

        private readonly List<T> freeQueue = new List<T>();
        private readonly List<T> busyCollection = new List<T>();

        private readonly int initialCapacity;
        private readonly int maxCapacity;

        /// <summary>
        /// 改变池的大小至n；
        /// </summary>
        void Resize(int n)
        {
            // All n objects are taken before any is returned. If Get and Return alternated, the
            // same free object would be reused each time and only one would be created.
            List<T> o = new List<T>(n);

            while (n-- > 0)
            {
                o.Add(this.Get());
            }

            foreach (T t in o)
            {
                // Objects that fail Validate here are dropped, so FreeCount can end up below
                // InitialCapacity.
                this.Return(t);
            }
        }

        /// <summary>
        /// 获取池中尚可用的对象个数。
        /// </summary>
        public int FreeCount
        {
            get { return this.Count(this.freeQueue); }
        }

        /// <summary>
        /// 获取池中已在使用状态的对象个数。
        /// </summary>
        public int BusyCount
        {
            get { return this.Count(this.busyCollection); }
        }

        /// <summary>
        /// 获取池中初始化建立的对象个数；
        /// </summary>
        public int InitialCapacity
        {
            get { return this.initialCapacity; }
        }

        /// <summary>
        /// 线程池中创建的最大对象个数；
        /// </summary>
        public int MaxCapacity
        {
            get { return this.maxCapacity; }
        }

        /// <summary>
        /// 获取池中一种状态下的对象个数；
        /// </summary>
        /// <param name="queue">空闲对象或忙碌对象的集合；</param>
        private int Count(ICollection<T> queue)
        {
            lock (lockObject)
            {
                return queue.Count;
            }
        }

        /// <summary>
        /// 获取一个可用的对象；
        /// </summary>
        /// <returns>一个可用的对象；</returns>
        /// <remarks>
        /// 获取池中可用的有效对象时调用该方法，若池中无该类型的对象，就创建一个对象值，若池中已有该类型的
        /// 对象达到池的最大值时调用System.Threading.Monitor.Wait进入等待状态，等待有可用的对象或空位。
        /// </remarks>
        public T Get()
        {
            T o;
            lock (lockObject)
            {
                // In other words,
                // if maxCapacity is 0,
                // or no more than Max busy objects exist,
                // we don't wait.
                if (
                   maxCapacity > 0
                   && freeQueue.Count + busyCollection.Count >= maxCapacity)
                {
                    // Wait releases the lock and reacquires it on wake. The loop re-checks because
                    // another thread may have taken the freed object first.
                    while (freeQueue.Count <= 0 && busyCollection.Count >= maxCapacity)
                    {
                        Monitor.Wait(lockObject);
                    }
                }

                // The free list is used as a stack, so the most recently returned object is handed
                // out first.
                while (freeQueue.Count > 0)
                {
                    int n = freeQueue.Count - 1;
                    o = freeQueue[n];
                    freeQueue.RemoveAt(n);
                    // An object that fails validation is discarded rather than put back. Several
                    // may be dropped before one passes, or the list may empty and fall through to
                    // Create.
                    if (Validate(o))
                    {
                        busyCollection.Add(o);
                        return o;
                    }
                }

                // Create runs while holding the lock, so a slow Create blocks every other Get and
                // Return.
                o = Create();
                busyCollection.Add(o);
                return o;
            }
        }

        /// <summary>
        /// 使用完毕对象后将对象返还给线程池。
        /// </summary>
        /// <param name="o">正在使用的对象；</param>
        /// <returns>
        /// 如果已经进入池对象忙碌队列，则将其移出，验证通过则状态转换为有效状态，增加空闲可用对象的个数；
        /// 随后通过Monitor.Pulse将线程池对象的同步监视器插入线程队列的尾部，返回true。
        /// </returns>
        public bool Return(T o)
        {
            lock (lockObject)
            {
                // Uses default equality. An object not handed out by this pool, or one returned
                // twice, is ignored and gives false.
                if (busyCollection.Contains(o))
                {
                    busyCollection.Remove(o);
                    if (Validate(o))
                    {
                        freeQueue.Add(o);
                    }
                    // A dropped object frees room too, so a waiting Get may create a new one.
                    Monitor.Pulse(lockObject);
                    return true;
                }
                return false;
            }
        }
    }
}
