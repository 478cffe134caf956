/*
 * Exposes the Windows Credential Manager calls of Meziantou.Framework.Win32 through the
 * ICredentialManager interface. Each method passes its arguments unchanged to the library's static
 * CredentialManager and returns its result. The class holds no state of its own.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        // The global:: prefix makes the name resolve to the library's static class even if a type
        // named CredentialManager is visible from this namespace.
        global::Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string? username, string secret, string? comment, CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, secret, comment, persistence);
    }

    /// <summary>
    /// Same as the five-argument overload, except that no comment is passed to the library.
    /// </summary>
    public void WriteCredential(string target, string? username, string secret, CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, secret, persistence);
    }

    public Credential ReadCredential(string target)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// These default values apply only to calls made through this class's type; calls through
    /// ICredentialManager use the defaults declared on the interface.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string target, string? message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, saveOption);
    }

    public CredentialResult PromptForCredentials(nint parentHandle = default, string? target = null, string? username = null, string? message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(parentHandle, target, username, message, saveOption);
    }

    /// <summary>
    /// The filter is not checked here, so null or empty values reach the library as given.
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
