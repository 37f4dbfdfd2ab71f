/*
 * Exercises the caching bearer scheme with xUnit against the in-memory cache, using int as the
 * user id type. Helpers write a ticket for user ann through the registered token service and run
 * authentication on a fresh HttpContext whose Authorization header is set directly. The
 * Authenticate fact covers a valid token, a missing header and an unknown token; the Store theory
 * checks the lifetime kept on a stored ticket.
 */
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using VelraTro.Caching;
using VelraTro.IdentityModel.Tokens;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Tests
{
    public class BearerTests
    {
        /// <summary>
        /// xUnit builds a new class instance per test, so each test gets its own container and its
        /// own cache singleton.
        /// </summary>
        private readonly IServiceProvider _services = new ServiceCollection().AddLogging().AddSingleton<ICache, Cache>()
            .AddAuthentication().AddCachingBearer<int>().Services.BuildServiceProvider();

        private ISecurityToken Tokens => _services.GetRequiredService<ISecurityToken>();

        private string WriteToken(int days)
        {
            var now = DateTimeOffset.UtcNow;
            var user = new ClaimsPrincipal(new ClaimsIdentity([new Claim(ClaimTypes.Name, "ann")], "Bearer"));
            // Setting IssuedUtc and ExpiresUtc gives the Store theory a span to compare after
            // reading back.
            return Tokens.WriteToken(new AuthenticationTicket(user, new AuthenticationProperties { IssuedUtc = now, ExpiresUtc = now.AddDays(days) }, "Bearer"));
        }

        private Task<AuthenticateResult> AuthenticateAsync(string token)
        {
            // HttpContext.AuthenticateAsync resolves the authentication service from
            // RequestServices, so it must be set.
            var context = new DefaultHttpContext { RequestServices = _services.CreateScope().ServiceProvider };
            context.Request.Headers.Authorization = token;
            return context.AuthenticateAsync("Bearer");
        }

        [Fact]
        public async Task Authenticate()
        {
            var token = WriteToken(1);
            Assert.Equal("ann", (await AuthenticateAsync("Bearer " + token)).Principal.Identity.Name);
            Assert.True((await AuthenticateAsync(null)).None);
            Assert.NotNull((await AuthenticateAsync("Bearer unknown")).Failure);
            Tokens.RemoveToken(token);
            Assert.True((await AuthenticateAsync("Bearer " + token)).Succeeded);
        }

        /// <summary>
        /// A one-day ticket is expected to read back with a seven-day span, and a thirty-day ticket
        /// to keep thirty days.
        /// </summary>
        [Theory]
        [InlineData(1, 7)]
        [InlineData(30, 30)]
        public void Store(int days, int kept)
        {
            var properties = Tokens.ReadToken(WriteToken(days)).Properties;
            Assert.Equal(TimeSpan.FromDays(kept), properties.ExpiresUtc - properties.IssuedUtc);
        }
    }
}
