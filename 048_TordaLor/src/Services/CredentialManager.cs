/*
 * Exposes the Windows Credential Manager through the ICredentialManager interface by forwarding
 * each call unchanged to the static Meziantou.Framework.Win32 CredentialManager, so callers hold
 * an instance instead of calling static methods. The class keeps no state of its own, and its
 * calls need no particular order.
 */
using System.Collections.Generic;
using System.Security;
using System.Security.Principal;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManager : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        // The global:: prefix is required here and in every method below. Inside this class, the
        // bare name CredentialManager means this class, so the call would target its own instance
        // method through the type name and fail to compile.
        global::Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(
        string target,
        string username,
        string secret,
        string comment,
        CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, secret, comment, persistence);
    }

    /// <summary>
    /// This overload passes no comment argument to the library.
    /// </summary>
    public void WriteCredential(
        string target, 
        string username, 
        string secret,
        CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, secret, persistence);
    }

    public Credential ReadCredential(string target)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// Default argument values, such as a null message and Unselected, are forwarded as they are.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string target, string message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, saveOption);
    }

    public CredentialResult PromptForCredentials(nint ownerWindowHandle = default, string caption = null, string message = null, string targetName = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(ownerWindowHandle, caption, message, targetName, saveOption);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// This overload passes no filter to the library.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
