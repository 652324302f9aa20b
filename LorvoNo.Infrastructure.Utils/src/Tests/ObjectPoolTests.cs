namespace LorvoNo.Infrastructure.Utils.Tests
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using LorvoNo.Infrastructure.Utils.Diagnostics;
    using NUnit.Framework;

    /// <summary>
    /// ObjectPool tests.
    /// </summary>
    [TestFixture]
    public class ObjectPoolTests
    {
        /// <summary>
        /// Simple allocation and release test.
        /// </summary>
        [Test]
        public void SimpleTest()
        {
            // Zero minimum and maximum capacity: nothing is created up front and returned objects
            // are still kept.
            var pool = new Pool(0, 0);

            pool.Validate(0, 0);
            var d1 = pool.Get();
            // Validate takes the free count first and the busy count second.
            pool.Validate(0, 1);
            var d2 = pool.Get();
            pool.Validate(0, 2);
            // Returning an object moves it from busy to free.
            pool.Return(d1);
            pool.Validate(1, 1);
            pool.Return(d2);
            pool.Validate(2, 0);
        }

        /// <summary>
        /// Pool behavior under load test.
        /// </summary>
        [Test]
        public void CapacityTest()
        {
            for (int minCapacity = 0; minCapacity < 5; minCapacity++)
            {
                for (int maxCapacity = 0; maxCapacity < 5; maxCapacity++)
                {
                    // The maximum goes from 0 to 4 while the minimum goes the same way, so some
                    // cases have a minimum above the maximum.
                    TestCapacityRule(minCapacity, maxCapacity, 10);
                }
            }
        }

        private static void TestCapacityRule(int minCapacity, int maxCapacity, int testCount)
        {
            int delayMilliseconds = 127;

            var pool = new Pool(minCapacity, maxCapacity);
            // Only min(minCapacity, maxCapacity) objects are expected up front, so a minimum above
            // the maximum is capped; a maximum of zero sets no limit.
            pool.Validate(maxCapacity > 0 ? Math.Min(minCapacity, maxCapacity) : minCapacity, 0);
            var testResults = new StringBuilder();
            for (int i = 0; i < testCount; ++i)
            {
                // Ten work items hold an object for 127 ms each at once, so the pool has to grow
                // past any small maximum.
                ThreadPool.QueueUserWorkItem((c) =>
                {
                    var item = pool.Get();
                    Thread.Sleep(delayMilliseconds);
                    // The work items share one StringBuilder, so each append takes its lock; the
                    // printed sequence is for reading only and is not asserted.
                    lock (testResults)
                        testResults.Append(c);

                    pool.Return(item);
                }, i);
            }

            // The wait is 127*10*1.7, about 2159 ms, giving the work items time to finish before
            // the counts are read.
            Thread.Sleep((int)(delayMilliseconds * testCount * 1.7));
            var info = string.Format("capacity test: minCapacity: {0}, maxCapacity: {1}, cntTasks: {2}, sequence: [{3}], free: {4}, busy: {5}", minCapacity, maxCapacity, testCount, testResults, pool.FreeCount, pool.BusyCount);
            System.Console.WriteLine(info);

            // A maximum of zero sets no limit on free objects, so the check is skipped then.
            if (maxCapacity > 0)
                Assert.IsTrue(pool.FreeCount <= maxCapacity, info);
        }

        /// <summary>
        /// A full pool wakes a waiting Get when an object that fails validation comes back.
        /// </summary>
        [Test]
        public void DroppedObjectWakesWaitingGet()
        {
            var pool = new Pool(0, 1);
            var held = pool.Get();
            var waiter = new Thread(() => pool.Get()) { IsBackground = true };
            waiter.Start();
            Thread.Sleep(100);

            pool.Invalid = held;
            pool.Return(held);
            Assert.IsTrue(waiter.Join(5000));
            pool.Validate(0, 1);
        }

        /// <summary>
        /// Object pool used for testing.
        /// </summary>
        private sealed class Pool : ObjectPool<DateTime>
        {
            /// <summary>
            /// Constructs a Pool instance with specified pool capacity parameters.
            /// </summary>
            /// <param name="minCapacity">Minimum pool capacity.</param>
            /// <param name="maxCapacity">Maximum pool capacity.</param>
            public Pool(int minCapacity, int maxCapacity)
                : base(minCapacity, maxCapacity)
            {
            }

            /// <summary>
            /// The one object that fails validation.
            /// </summary>
            public DateTime Invalid;

            /// <summary>
            /// Create an instance of a pooled object.
            /// </summary>
            /// <returns>Pooled object instance.</returns>
            protected override DateTime Create()
            {
                // Any DateTime will do; the value only lets the pooled objects differ.
                return DateTime.Now.AddDays(new Random().Next(1000));
            }

            /// <summary>
            /// Performs integrity check of the pooled object and returns true if the object is valid.
            /// </summary>
            /// <param name="item">Pooled object being validated.</param>
            /// <returns>True if the object is valid.</returns>
            protected override bool Validate(DateTime item)
            {
                // Every object but Invalid passes the check.
                return item != Invalid;
            }
        }
    }
}
