/*
 * Authentication handler that accepts an Authorization header of the form "Bearer <token>", looks
 * the token up in the configured token store and makes the stored ticket the request's identity.
 */
using System;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace VelraTro.Authentication.Security
{
    public class BearerHandler : AuthenticationHandler<BearerOptions>
    {
        public BearerHandler(IOptionsMonitor<BearerOptions> options, ILoggerFactory logger, UrlEncoder encoder)
            : base(options, logger, encoder)
        {
        }

        protected override Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            string authorization = Request.Headers.Authorization;
            // A missing header or another scheme gives NoResult, so the request stays anonymous
            // rather than failing.
            if (authorization?.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) != true)
                return Task.FromResult(AuthenticateResult.NoResult());

            // Substring(7) removes "Bearer " in whatever casing the check above accepted; a null
            // ticket from the store fails authentication.
            var ticket = Options.SecurityToken.ReadToken(authorization.Substring(7));
            return Task.FromResult(ticket is null ? AuthenticateResult.Fail("Unknown token") : AuthenticateResult.Success(ticket));
        }
    }
}
