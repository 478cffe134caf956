/*
 * Wraps the static Windows Credential Manager API from the Meziantou library behind the
 * ICredentialManager interface. Each method passes its arguments unchanged to the matching static
 * method and returns that method's result, adding no validation, caching or error handling.
 * Callers can write, read, delete and enumerate stored credentials, or prompt the user for them in
 * a console or a dialog.
 */
using System;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

/// <summary>
/// Holds no fields, so every instance behaves the same and calls share only the operating system's
/// credential store.
/// </summary>
internal sealed class CredentialManagerService : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        global::Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(
        string target,
        string username,
        string password,
        string comment,
        CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, comment, persistence);
    }

    /// <summary>
    /// Differs from the five-argument overload only in sending no comment to the library.
    /// </summary>
    public void WriteCredential(
        string target,
        string username,
        string password,
        CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, persistence);
    }

    public Credential ReadCredential(string target)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// Default values come from the static type at the call site, so callers going through
    /// ICredentialManager get that interface's defaults, not these.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string target, string message = null, CredentialSaveOption saveCredentialOption = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, saveCredentialOption);
    }

    public CredentialResult PromptForCredentials(
        IntPtr handle = new IntPtr(),
        string message = null,
        string target = null,
        string caption = null,
        CredentialSaveOption saveCredentialOption = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(handle, message, target, caption, saveCredentialOption);
    }

    public System.Collections.Generic.IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        // Returns only the credentials the library matches against the filter, unlike the
        // parameterless overload below.
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    public System.Collections.Generic.IReadOnlyList<Credential> EnumerateCredentials()
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
