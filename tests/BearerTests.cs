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
        private readonly IServiceProvider _services;
        private readonly ISecurityToken _tokens;

        public BearerTests()
        {
            var services = new ServiceCollection().AddLogging().AddSingleton<ICache, Cache>();
            services.AddAuthentication().AddCachingBearer<int>();
            _services = services.BuildServiceProvider();
            _tokens = _services.GetRequiredService<ISecurityToken>();
        }

        private static AuthenticationTicket Ticket(int days)
        {
            var now = DateTimeOffset.UtcNow;
            var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "ann") }, "Bearer");
            return new AuthenticationTicket(new ClaimsPrincipal(identity), new AuthenticationProperties { IssuedUtc = now, ExpiresUtc = now.AddDays(days) }, "Bearer");
        }

        private Task<AuthenticateResult> AuthenticateAsync(string token)
        {
            var context = new DefaultHttpContext { RequestServices = _services.CreateScope().ServiceProvider };
            if (token != null) context.Request.Headers.Authorization = "Bearer " + token;
            return context.AuthenticateAsync("Bearer");
        }

        [Fact]
        public async Task Authenticate()
        {
            var token = _tokens.WriteToken(Ticket(1));
            Assert.Equal("ann", (await AuthenticateAsync(token)).Principal.Identity.Name);
            Assert.True((await AuthenticateAsync(null)).None);
            Assert.NotNull((await AuthenticateAsync("unknown")).Failure);
            _tokens.RemoveToken(token);
            Assert.True((await AuthenticateAsync(token)).Succeeded);
        }

        [Theory]
        [InlineData(1, 7)]
        [InlineData(30, 30)]
        public void Store(int days, int kept)
        {
            var ticket = _tokens.ReadToken(_tokens.WriteToken(Ticket(days)));
            Assert.Equal(TimeSpan.FromDays(kept), ticket.Properties.ExpiresUtc - ticket.Properties.IssuedUtc);
        }
    }
}
