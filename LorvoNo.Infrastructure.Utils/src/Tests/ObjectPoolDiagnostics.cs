namespace LorvoNo.Infrastructure.Utils.Diagnostics
{
    using NUnit.Framework;

    /// <summary>
    /// Test helper that checks an <see cref="ObjectPool{T}"/>'s counts.
    /// </summary>
    public static class ObjectPoolDiagnostics
    {
        /// <summary>
        /// Asserts the pool's free and busy object counts.
        /// </summary>
        public static void Validate<T>(this ObjectPool<T> pool, int free, int busy)
        {
            Assert.AreEqual(free, pool.FreeCount, "free");
            Assert.AreEqual(busy, pool.BusyCount, "busy");
        }
    }
}
