/*
 * Stores and looks up authentication tickets in a cache keyed by the raw access token, as the
 * storage behind the base token handler. Reads poll the cache, writes stretch short ticket
 * lifetimes to seven days, and removal schedules expiry rather than deleting. All three use the
 * same cache type constant.
 */
using System;
using VelraTro.Caching;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Caching;

namespace VelraTro.Authentication.Security.Caching
{
    public class SecurityTokenHandler<TUserId> : SecurityTokenHandlerBase<TUserId>
    {
        private readonly ICache _cache;

        private const CacheType _type = CacheType.MemoryRedis;

        public SecurityTokenHandler(ICache cache) => _cache = cache;

        protected override AuthenticationTicket GetTicket(string accessToken)
        {
            AuthenticationTicket ticket = null;

            // Retries the lookup with no delay until the ticket carries an authenticated identity.
            // After 10 attempts it returns the last result, which may be null or unauthenticated.
            int count = 0;
            while (ticket?.Principal?.Identity is null ||
                   !ticket.Principal.Identity.IsAuthenticated)
            {
                // The async retrieval is blocked on synchronously.
                ticket = _cache.RetrieveAsync<AuthenticationTicket>(accessToken, _type).GetAwaiter().GetResult();
                count++;

                if (count >= 10) break;
            }

            return ticket;
        }

        protected override void Store(string accessToken, AuthenticationTicket authenticationTicket)
        {
            // The lifetime is null if either timestamp is missing.
            var lifetime = authenticationTicket.Properties.ExpiresUtc - authenticationTicket.Properties.IssuedUtc;
            // For example, a ticket issued at 10:00 that expires at 11:00 has a 1-hour lifetime,
            // which is under 7 days. It is restamped as issued now and expiring in 7 days.
            // Lifetimes of 7 days or more are kept unchanged.
            if (!lifetime.HasValue || lifetime.Value.TotalSeconds < TimeSpan.FromDays(7).TotalSeconds)
            {
                lifetime = TimeSpan.FromDays(7);
                var now = SystemClock.UtcNow;
                authenticationTicket.Properties.IssuedUtc = now;
                authenticationTicket.Properties.ExpiresUtc = now.Add(lifetime.Value);
            }

            // The cache expiry is computed from local DateTime.Now, while the ticket timestamps
            // above use SystemClock.UtcNow.
            _cache.Store(accessToken, authenticationTicket, _type, DateTime.Now.Add(lifetime ?? TimeSpan.FromDays(7)));
        }

        /// <summary>
        /// The entry stays readable for one more minute, so GetTicket can still return it within
        /// that window.
        /// </summary>
        protected override void Remove(string accessToken) => _cache.Expire(accessToken, _type, TimeSpan.FromMinutes(1));
    }
}
