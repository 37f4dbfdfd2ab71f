/*
 * Contract for issuing, resolving and revoking opaque access tokens tied to authentication
 * tickets.
 */
using Microsoft.AspNetCore.Authentication;

namespace VelraTro.IdentityModel.Tokens
{
    public interface ISecurityToken
    {
        string WriteToken(AuthenticationTicket authenticationTicket);

        AuthenticationTicket ReadToken(string accessToken);

        void RemoveToken(string accessToken);
    }
}
