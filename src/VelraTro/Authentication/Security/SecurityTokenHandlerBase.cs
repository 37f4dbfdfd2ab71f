/*
 * Base for token stores that mints a random opaque access token, hands it with the ticket to the
 * subclass's Store, and routes lookups and removals to GetTicket and Remove. The token carries no
 * data itself, so reading it back depends entirely on what the subclass kept.
 */
using System;
using System.Security.Cryptography;
using VelraTro.IdentityModel.Tokens;
using Microsoft.AspNetCore.Authentication;

namespace VelraTro.Authentication.Security
{
    public abstract class SecurityTokenHandlerBase<TUserId> : ISecurityToken
    {
        public string WriteToken(AuthenticationTicket authenticationTicket)
        {
            // 32 random bytes become 64 hex characters.
            var accessToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            Store(accessToken, authenticationTicket);
            return accessToken;
        }

        public AuthenticationTicket ReadToken(string accessToken) => GetTicket(accessToken);

        public void RemoveToken(string accessToken) => Remove(accessToken);

        protected abstract AuthenticationTicket GetTicket(string accessToken);

        protected abstract void Store(string accessToken, AuthenticationTicket authenticationTicket);

        protected abstract void Remove(string accessToken);
    }
}
