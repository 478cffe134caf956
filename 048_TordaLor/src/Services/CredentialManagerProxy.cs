/*
 * Exposes the Windows credential store through ICredentialManager by forwarding each instance call
 * unchanged to the static CredentialManager of Meziantou.Framework.Win32, so callers hold an
 * interface instance instead of the static type. No state is kept between calls, and arguments,
 * results and exceptions are the library's own.
 */
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManagerProxy : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        // The full namespace binds each call to the library's static class rather than any
        // same-named type in scope.
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string username, string password, string comment, CredentialPersistence credentialPersistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, comment, credentialPersistence);
    }

    /// <summary>
    /// Same as the overload above, but no comment is passed to the library.
    /// </summary>
    public void WriteCredential(string target, string username, string password, CredentialPersistence credentialPersistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, credentialPersistence);
    }

    public Credential ReadCredential(string target)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    public CredentialResult PromptForCredentialsConsole(string target, string message = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, saveCredential);
    }

    /// <summary>
    /// Defaults mirror the library's signature; default(nint) passes a zero handle when no parent
    /// window is given.
    /// </summary>
    public CredentialResult PromptForCredentials(nint parent = default(nint), string target = null, string message = null, string caption = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(parent, target, message, caption, saveCredential);
    }

    /// <summary>
    /// The filter is handed to the library as is; no matching happens here.
    /// </summary>
    public global::System.Collections.Generic.IReadOnlyList<Credential> EnumerateCredentials(string targetFilter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(targetFilter);
    }

    public global::System.Collections.Generic.IReadOnlyList<Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
