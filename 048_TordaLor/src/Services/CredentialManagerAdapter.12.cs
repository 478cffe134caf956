/*
 * Passes every ICredentialManager call straight to the static
 * Meziantou.Framework.Win32.CredentialManager class with the same arguments, and returns its
 * result unchanged. It adds no state, caching or error handling of its own. Callers work through
 * the interface while the library does the reading, writing, deleting, listing and prompting.
 */
using System;
using System.Collections.Generic;

namespace TordaLor.Services;

/// <summary>
/// Holds no fields, so one instance behaves the same as any other.
/// </summary>
internal sealed class CredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential(string applicationName)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(applicationName);
    }

    public void WriteCredential(string applicationName, string userName, string secret, string comment, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, comment, persistence);
    }

    /// <summary>
    /// Same as the overload above, but no comment argument is passed on.
    /// </summary>
    public void WriteCredential(string applicationName, string userName, string secret, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, persistence);
    }

    public Meziantou.Framework.Win32.Credential ReadCredential(string applicationName)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(applicationName);
    }

    /// <summary>
    /// Defaults of null and default are handed on as they are, so the library decides what an unset
    /// user name or save option means.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string target, string userName = null, Meziantou.Framework.Win32.CredentialSaveOption saveCredential = default)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, userName, saveCredential);
    }

    public Meziantou.Framework.Win32.CredentialResult PromptForCredentials(IntPtr owner = default, string messageText = null, string captionText = null, string userName = null, Meziantou.Framework.Win32.CredentialSaveOption saveCredential = default)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, messageText, captionText, userName, saveCredential);
    }

    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Unlike the overload above, no filter is passed.
    /// </summary>
    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
