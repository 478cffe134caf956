/*
 * Wraps the static Win32 credential API from Meziantou.Framework behind the ICredentialManager
 * interface, so callers can work against an interface instead of a static class. Every member
 * forwards its arguments unchanged to the matching static method and returns that method's result,
 * with no state, checks or caching of its own.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class WindowsCredentialManager : ICredentialManager
{
    public void DeleteCredential(string name)
    {
        // global:: resolves the name from the root namespace, so no CredentialManager type
        // reachable from TordaLor.Services can be bound instead.
        global::Meziantou.Framework.Win32.CredentialManager.DeleteCredential(name);
    }

    /// <summary>
    /// This overload forwards a comment along with the credential; the overload below it passes
    /// none.
    /// </summary>
    public void WriteCredential(string name, string username, string password, string comment, CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(name, username, password, comment, persistence);
    }

    public void WriteCredential(string name, string username, string password, CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(name, username, password, persistence);
    }

    /// <summary>
    /// The return type uses the same fully qualified name as the call, so it binds to the library's
    /// Credential type.
    /// </summary>
    public global::Meziantou.Framework.Win32.Credential ReadCredential(string name)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.ReadCredential(name);
    }

    /// <summary>
    /// The defaults of null for message and Unselected for option are forwarded as given.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(
        string caption,
        string? message = null,
        CredentialSaveOption option = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(caption, message, option);
    }

    /// <summary>
    /// The parent window handle is passed through as a raw nint; the default is 0.
    /// </summary>
    public CredentialResult PromptForCredentials(
        nint parent = 0,
        string? caption = null,
        string? message = null,
        string? target = null,
        CredentialSaveOption option = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(parent, caption, message, target, option);
    }

    /// <summary>
    /// The filter string goes to the library unchanged; the overload below it takes no filter.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
