/*
 * Password sign-in for ASP.NET Core Identity where the submitted password is first passed through
 * an ICryptoTransformProcessor before it is checked. PasswordSignInAsync looks the user up by name
 * and hands off to CheckPasswordSignInAsync. That method applies the sign-in and lockout gates,
 * then calls the CheckPasswordAsync extension to transform and verify the password.
 */
using LorraLia.Loader.Shared.Security;
using log4net;
using Microsoft.AspNetCore.Identity;

namespace LorraLia.Web.Shared.Scaffolding;

public static class AuthenticationExtensions
{
    private static readonly ILog Log = LogManager.GetLogger(typeof(AuthenticationExtensions));

    /// <summary>
    /// Returns false for an empty username or password, and also for any exception raised on the
    /// way; the exception is logged as a warning rather than rethrown.
    /// </summary>
    public static async Task<bool> PasswordSignInAsync<T>(this SignInManager<T> signInManager, string username, string passwordOrHash, ICryptoTransformProcessor cryptoTransformProcessor) where T : class
    {
        try
        {
            if (string.IsNullOrEmpty(passwordOrHash) || string.IsNullOrEmpty(username))
            {
                return false;
            }
            var user = await signInManager.UserManager.FindByNameAsync(username);
            return await signInManager.CheckPasswordSignInAsync(user, passwordOrHash, cryptoTransformProcessor);
        }
        catch (Exception e)
        {
            Log.Warn("Failed to handle login request", e);
            return false;
        }
    }

    public static async Task<bool> CheckPasswordAsync<T>(this UserManager<T> userManager, T user, string passwordOrHash, ICryptoTransformProcessor cryptoTransformProcessor) where T : class
    {
        if (user == null)
        {
            return false;
        }
        // Identity compares the transformed string, not the value as received, against the stored
        // hash; the fixed purpose string is passed along with it.
        var decryptedPassword = cryptoTransformProcessor.TransformToString(passwordOrHash, "ProcessSignInRequest");
        return await userManager.CheckPasswordAsync(user, decryptedPassword);
    }

    public static async Task<bool> CheckPasswordSignInAsync<T>(this SignInManager<T> signInManager, T user, string passwordOrHash, ICryptoTransformProcessor cryptoTransformProcessor) where T : class
    {
        var canSignIn = await signInManager.CanSignInAsync(user);
        if (!canSignIn)
        {
            return false;
        }
        var userManager = signInManager.UserManager;
        if (userManager.SupportsUserLockout && await userManager.IsLockedOutAsync(user))
        {
            return false;
        }
        // This resolves to the three-argument extension above, so the password is transformed
        // here. When the store supports lockout, a failure raises the access-failed count and a
        // success resets it.
        var attempt = await userManager.CheckPasswordAsync(user, passwordOrHash, cryptoTransformProcessor);
        if (userManager.SupportsUserLockout)
        {
            if (attempt)
            {
                await userManager.ResetAccessFailedCountAsync(user);
            }
            else
            {
                await userManager.AccessFailedAsync(user);
            }
        }
        return attempt;
    }
}
