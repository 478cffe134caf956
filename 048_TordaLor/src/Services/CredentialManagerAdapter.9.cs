/*
 * Exposes the static CredentialManager API from Meziantou.Framework.Win32 through the
 * ICredentialManager interface, so callers can depend on an instance that can be substituted. Each
 * method passes its arguments unchanged to the static method of the same name and returns its
 * result, with no state or checks of its own.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string userName, string secret, string comment, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, userName, secret, comment, persistence);
    }

    public void WriteCredential(string target, string userName, string secret, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, userName, secret, persistence);
    }

    public Credential ReadCredential(string target)
    {
        return CredentialManager.ReadCredential(target);
    }

    public CredentialResult PromptForCredentialsConsole(string target, string message = null, CredentialSaveOption saveOption = default)
    {
        return CredentialManager.PromptForCredentialsConsole(target, message, saveOption);
    }

    /// <summary>
    /// The parent handle defaults to 0, and the other optional arguments default to null or the
    /// enum default; all are forwarded as they are.
    /// </summary>
    public CredentialResult PromptForCredentials(nint parent = 0, string target = null, string message = null, string caption = null, CredentialSaveOption saveOption = default)
    {
        return CredentialManager.PromptForCredentials(parent, target, message, caption, saveOption);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Calls the library's own parameterless overload rather than passing a null filter to the
    /// other one.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }
}
