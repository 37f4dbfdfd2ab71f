/*
 * Minimal web app that issues opaque bearer tokens at /login, returns the caller's name from /me
 * and revokes the presented token at /logout, storing tickets through a singleton cache.
 */
using System.Security.Claims;
using VelraTro.Caching;
using VelraTro.IdentityModel.Tokens;
using Microsoft.AspNetCore.Authentication;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSingleton<ICache, Cache>();
builder.Services.AddAuthentication("Bearer").AddCachingBearer<string>();
builder.Services.AddAuthorization();
var app = builder.Build();
app.UseAuthentication();
app.UseAuthorization();
app.MapPost("/login", (string name, ISecurityToken tokens) => string.IsNullOrEmpty(name) ? Results.BadRequest()
    : Results.Text(tokens.WriteToken(new AuthenticationTicket(new ClaimsPrincipal(new ClaimsIdentity([new Claim(ClaimTypes.Name, name)], "Bearer")), "Bearer"))));
app.MapGet("/me", (ClaimsPrincipal user) => user.Identity.Name).RequireAuthorization();
// The slice drops the seven-character "Bearer " prefix, which the handler requires before a
// request can pass authorization.
app.MapPost("/logout", (HttpRequest request, ISecurityToken tokens) => tokens.RemoveToken(request.Headers.Authorization.ToString()[7..])).RequireAuthorization();
app.Run();
