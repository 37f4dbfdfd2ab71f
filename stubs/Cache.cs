// In-memory stand-in for the maker's VelraTro.Caching library, which no registry serves.
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;

namespace VelraTro.Caching
{
    public enum CacheType { MemoryRedis }

    public interface ICache
    {
        Task<T> RetrieveAsync<T>(string key, CacheType type);

        void Store<T>(string key, T value, CacheType type, DateTime expiresAt);

        void Expire(string key, CacheType type, TimeSpan expiresIn);
    }

    public class Cache : ICache
    {
        private readonly MemoryCache _memory = new MemoryCache(new MemoryCacheOptions());

        public Task<T> RetrieveAsync<T>(string key, CacheType type) => Task.FromResult(_memory.Get<T>(key));

        public void Store<T>(string key, T value, CacheType type, DateTime expiresAt) => _memory.Set(key, value, new DateTimeOffset(expiresAt));

        public void Expire(string key, CacheType type, TimeSpan expiresIn)
        {
            if (_memory.TryGetValue(key, out object value))
                _memory.Set(key, value, expiresIn);
        }
    }
}
