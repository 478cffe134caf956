/*
 * Exposes the static Windows Credential Manager wrapper from Meziantou.Framework.Win32 through the
 * ICredentialManager interface, so callers can depend on a replaceable instance. Every member
 * passes its arguments unchanged to the matching static CredentialManager method and returns that
 * result directly. The class holds no state and adds no checks, so behaviour on missing targets,
 * null input or failures is entirely the library's.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManagerAdapter : ICredentialManager
{
    #region Implementation of ICredentialManager

    public void DeleteCredential(string target)
    {
        CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string userName, string secret, string comment, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, userName, secret, comment, persistence);
    }

    /// <summary>
    /// Differs from the overload above only in sending no comment.
    /// </summary>
    public void WriteCredential(string target, string userName, string secret, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, userName, secret, persistence);
    }

    public Credential ReadCredential(string target)
    {
        return CredentialManager.ReadCredential(target);
    }

    public CredentialResult PromptForCredentialsConsole(
        string message,
        string userName = null,
        CredentialSaveOption credentialSaveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(message, userName, credentialSaveOption);
    }

    /// <summary>
    /// The default handle of 0, the null strings and Unselected are forwarded as they are.
    /// </summary>
    public CredentialResult PromptForCredentials(
        nint ownerWindowsHandle = 0,
        string userName = null,
        string message = null,
        string caption = null,
        CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(ownerWindowsHandle, userName, message, caption, saveOption);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Unlike the overload above, this one sends no filter to the library.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }

    #endregion
}
