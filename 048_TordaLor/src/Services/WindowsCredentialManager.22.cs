/*
 * Wraps the static Win32 credential API from Meziantou.Framework.Win32 behind ICredentialManager,
 * so callers can depend on the interface instead of the static class. Each method forwards its
 * arguments unchanged and returns the library's result, with no state of its own.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;
namespace TordaLor.Services;

internal sealed class WindowsCredentialManager : ICredentialManager
{
    public void DeleteCredential(string name)
    {
        CredentialManager.DeleteCredential(name);
    }

    /// <summary>
    /// Passes the comment through as well; the overload below leaves it out.
    /// </summary>
    public void WriteCredential(string applicationName, string userName, string? secret, string? comment, CredentialPersistence credentialPersistence)
    {
        CredentialManager.WriteCredential(applicationName, userName, secret, comment, credentialPersistence);
    }

    public void WriteCredential(string applicationName, string userName, string? secret, CredentialPersistence credentialPersistence)
    {
        CredentialManager.WriteCredential(applicationName, userName, secret, credentialPersistence);
    }

    /// <summary>
    /// The nullable result is returned as is, so callers must handle null.
    /// </summary>
    public Credential? ReadCredential(string applicationName)
    {
        return CredentialManager.ReadCredential(applicationName);
    }

    /// <summary>
    /// These default values apply only when called through this class; calls through the interface
    /// use the interface's own defaults.
    /// </summary>
    public CredentialResult? PromptForCredentialsConsole(string applicationName, string? message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(applicationName, message, saveOption);
    }

    public CredentialResult? PromptForCredentials(IntPtr parent = default, string? captionText = null, string? messageText = null, string? userName = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(parent, captionText, messageText, userName, saveOption);
    }

    /// <summary>
    /// The prefix filter goes straight to the library; the overload below passes none.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string prefixFilter)
    {
        return CredentialManager.EnumerateCredentials(prefixFilter);
    }

    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }
}
