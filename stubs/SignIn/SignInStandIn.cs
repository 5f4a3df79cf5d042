// Stand-in for the sign-in service: every visitor is the one user whose id the client's
// setting "SignIn:UserId" (wwwroot/appsettings.json) names, carried as the "sub" claim.
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;

namespace SignIn;

public class SignInStandIn(IConfiguration config) : AuthenticationStateProvider
{
    public override Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        var identity = new ClaimsIdentity(new[] { new Claim("sub", config["SignIn:UserId"] ?? "") }, "StandIn");
        return Task.FromResult(new AuthenticationState(new ClaimsPrincipal(identity)));
    }
}
