/*
 * Options for the bearer handler, carrying the store that resolves access tokens.
 */
using VelraTro.IdentityModel.Tokens;
using Microsoft.AspNetCore.Authentication;

namespace VelraTro.Authentication.Security
{
    public class BearerOptions : AuthenticationSchemeOptions
    {
        public ISecurityToken SecurityToken { get; set; }
    }
}
