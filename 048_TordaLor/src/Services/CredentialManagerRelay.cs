/*
 * Each member of ICredentialManager is forwarded unchanged to the matching static method of the
 * Meziantou.Framework.Win32 CredentialManager, with no checks or extra logic, so callers can hold
 * the interface instead of calling the static class directly.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManagerRelay : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    /// <summary>
    /// This overload passes the comment through, while the one below omits it and calls the library
    /// overload without a comment.
    /// </summary>
    public void WriteCredential(string target, string username, string password, string comment, CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, comment, persistence);
    }

    public void WriteCredential(string target, string username, string password, CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, persistence);
    }

    public Credential ReadCredential(string target)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// Default argument values are fixed by the type the caller uses, so a call made through
    /// ICredentialManager takes that interface's defaults, not the ones written here.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string caption, string message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(caption, message, saveOption);
    }

    public CredentialResult PromptForCredentials(
        IntPtr parentWindowHandle = default,
        string caption = null,
        string message = null,
        string target = null,
        CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(parentWindowHandle, caption, message, target, saveOption);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Unlike the overload above, no filter is passed, and the library's list is returned as it
    /// stands.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
