/*
 * Registers a bearer authentication scheme whose tickets are kept through a cache-backed token
 * handler. The three shorter overloads all funnel into the four-argument one, defaulting the
 * scheme name to "Bearer", the display name to null and the options callback to a no-op. That
 * method registers the handler and the options post-configurer, then adds the scheme itself.
 */
using System;
using VelraTro.Authentication.Security;
using VelraTro.Authentication.Security.Caching;
using VelraTro.IdentityModel.Tokens;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class CachingBearerExtensions
    {
        public static AuthenticationBuilder AddCachingBearer<TUserId>(this AuthenticationBuilder builder)
            => builder.AddCachingBearer<TUserId>("Bearer", _ => { });

        public static AuthenticationBuilder AddCachingBearer<TUserId>(this AuthenticationBuilder builder, Action<BearerOptions> configureOptions)
            => builder.AddCachingBearer<TUserId>("Bearer", configureOptions);

        public static AuthenticationBuilder AddCachingBearer<TUserId>(this AuthenticationBuilder builder, string authenticationScheme, Action<BearerOptions> configureOptions)
            => builder.AddCachingBearer<TUserId>(authenticationScheme, displayName: null, configureOptions: configureOptions);

        public static AuthenticationBuilder AddCachingBearer<TUserId>(this AuthenticationBuilder builder, string authenticationScheme, string displayName, Action<BearerOptions> configureOptions)
        {
            // TryAddSingleton keeps any ISecurityToken registered earlier, so an implementation
            // added before this call wins over this handler.
            builder.Services.TryAddSingleton<ISecurityToken, SecurityTokenHandler<TUserId>>();
            // TryAddEnumerable skips an identical descriptor, so registering several schemes adds
            // the post-configurer only once.
            builder.Services.TryAddEnumerable(ServiceDescriptor.Singleton<IPostConfigureOptions<BearerOptions>, BearerPostConfigureOptions>());
            builder.AddScheme<BearerOptions, BearerHandler>(authenticationScheme, displayName, configureOptions);
            return builder;
        }
    }
}
