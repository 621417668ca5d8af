// Stand-in for the System.Data.Caching cache client, which no registry serves: a small working
// replacement that keeps the named caches in this process instead of on cache servers.
using System.Collections.Concurrent;

namespace System.Data.Caching
{
    public class CacheFactory
    {
        private static readonly ConcurrentDictionary<string, Cache> _caches =
            new ConcurrentDictionary<string, Cache>();

        /// <summary>
        /// Hands back this process's cache of that name, made on the first ask.
        /// </summary>
        public Cache GetCache(string name)
        {
            return _caches.GetOrAdd(name, n => new Cache());
        }
    }

    public class Cache
    {
    }
}
