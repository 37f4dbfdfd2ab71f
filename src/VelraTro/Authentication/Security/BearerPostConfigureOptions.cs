/*
 * Fills the bearer options' token store from the registered ISecurityToken after other
 * configuration has run.
 */
using VelraTro.IdentityModel.Tokens;
using Microsoft.Extensions.Options;

namespace VelraTro.Authentication.Security
{
    public class BearerPostConfigureOptions : IPostConfigureOptions<BearerOptions>
    {
        private readonly ISecurityToken _securityToken;

        public BearerPostConfigureOptions(ISecurityToken securityToken) => _securityToken = securityToken;

        /// <summary>
        /// ??= keeps any store already set; the name is ignored, so every instance gets the shared
        /// one.
        /// </summary>
        public void PostConfigure(string name, BearerOptions options) => options.SecurityToken ??= _securityToken;
    }
}
