/*
 * Generic user-account contract built on ASP.NET Core Identity types. It covers creating a user
 * with a password, finding by name, updating, and assigning and listing roles. Create, update and
 * role assignment report their outcome through IdentityResult, and User exposes a claims
 * principal.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Identity;

namespace LorraLia.Web.Data.Services
{
    public interface IUserManager<TUser> : IDisposable
    {
        ClaimsPrincipal User { get; }
        
        Task<IdentityResult> CreateAsync(TUser user, string password);

        Task<TUser> FindByNameAsync(string userName);

        Task<IdentityResult> UpdateAsync(TUser user);
        
        Task<IdentityResult> AddToRolesAsync(TUser user, IEnumerable<string> roles);

        Task<IList<string>> GetRolesAsync(TUser user);
    }
}
