using System.Security.Claims;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Options;

namespace LorraLia.Web.Shared.Scaffolding.Identity;

/// <summary>
/// Role-aware claims factory that also puts the user's e-mail into the identity, when the user has
/// one.
/// </summary>
public sealed class UserClaimsPrincipalWithEmailFactory<TUser, TRole> : UserClaimsPrincipalFactory<TUser, TRole>
    where TUser : class
    where TRole : class
{
    public UserClaimsPrincipalWithEmailFactory(UserManager<TUser> userManager, RoleManager<TRole> roleManager, IOptions<IdentityOptions> options)
        : base(userManager, roleManager, options)
    {
    }

    protected override async Task<ClaimsIdentity> GenerateClaimsAsync(TUser user)
    {
        var identity = await base.GenerateClaimsAsync(user);
        var email = await UserManager.GetEmailAsync(user);
        if (!string.IsNullOrEmpty(email) && !identity.HasClaim(x => x.Type == ClaimTypes.Email))
        {
            identity.AddClaim(new Claim(ClaimTypes.Email, email));
        }

        return identity;
    }
}
