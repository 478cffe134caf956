/*
 * Makes the static CredentialManager API of Meziantou.Framework.Win32 available as instance
 * methods behind ICredentialManager, so callers can depend on the interface rather than the static
 * class. Each method passes its arguments straight through and returns the library's result
 * unchanged. The class holds no state, so calls need no particular order.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManagerService : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(
        string target,
        string username,
        string secret,
        string comment,
        CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, username, secret, comment, persistence);
    }

    /// <summary>
    /// Like the five-argument overload but without a comment; it calls the library overload that
    /// takes none.
    /// </summary>
    public void WriteCredential(string target, string username, string secret, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, username, secret, persistence);
    }

    public Credential ReadCredential(string target)
    {
        return CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// Callers may give only the target; the default null caption and Unselected save option are
    /// passed on as they are.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(
        string target,
        string caption = null,
        CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(target, caption, saveOption);
    }

    public CredentialResult PromptForCredentials(
        IntPtr ownerWindowHandle = new IntPtr(),
        string target = null,
        string caption = null,
        string message = null,
        CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(
            ownerWindowHandle,
            target,
            caption,
            message,
            saveOption);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Calls the library's enumeration without a filter argument.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }
}
