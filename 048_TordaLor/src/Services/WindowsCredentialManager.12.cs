/*
 * Exposes Windows Credential Manager through the ICredentialManager interface by forwarding each
 * call to the static CredentialManager class of Meziantou.Framework.Win32. No state is kept
 * between calls, so operations can be called in any order.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

/// <summary>
/// Each member passes its arguments unchanged to the library and returns its result, so errors and
/// missing targets behave as the library defines.
/// </summary>
internal sealed class WindowsCredentialManager : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string userName, string secret, string comment, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, userName, secret, comment, persistence);
    }
    
    /// <summary>
    /// Same as the other overload but without a comment argument.
    /// </summary>
    public void WriteCredential(string target, string username, string password, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, username, password, persistence);
    }

    public Credential ReadCredential(string target)
    {
        return CredentialManager.ReadCredential(target);
    }

    public CredentialResult PromptForCredentialsConsole(string target, string userName = null, CredentialSaveOption persistence = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(target, userName, persistence);
    }

    /// <summary>
    /// The owner handle defaults to zero.
    /// </summary>
    public CredentialResult PromptForCredentials(nint owner = default, string caption = null, string message = null, string userName = null, CredentialSaveOption persistence = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(owner, caption, message, userName, persistence);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Overload that passes no filter to the library.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }
}
