/*
 * Exposes the Windows credential store through the ICredentialManager interface by forwarding each
 * call, with its arguments unchanged, to the static CredentialManager of
 * Meziantou.Framework.Win32. The class holds no state, so calls need no set order, and results
 * come straight from the library.
 */
using Meziantou.Framework.Win32;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

#nullable enable
namespace TordaLor.Services;

/// <summary>
/// Adds no behaviour of its own, so callers can depend on the interface instead of the static
/// library class.
/// </summary>
internal sealed class WindowsCredentialManager : ICredentialManager
{
    public void DeleteCredential(string applicationName)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(applicationName);
    }

    /// <summary>
    /// Differs from the next overload only by the comment stored with the credential.
    /// </summary>
    public void WriteCredential(
        string applicationName,
        string userName,
        string password,
        string comment,
        CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(
            applicationName,
            userName,
            password,
            comment,
            persistence);
    }

    public void WriteCredential(
        string applicationName,
        string userName,
        string password,
        CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(
            applicationName,
            userName,
            password,
            persistence);
    }

    public Credential ReadCredential(string applicationName)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(applicationName);
    }

    /// <summary>
    /// A null message and the Unselected save option are handed to the library as they are.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(
            string target,
            string message = null,
            CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, saveOption);
    }

    /// <summary>
    /// The native window handle owner defaults to 0 and, like the other arguments, is passed on
    /// unchanged.
    /// </summary>
    public CredentialResult PromptForCredentials(
            nint owner = 0,
            string caption = null,
            string message = null,
            string target = null,
            CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, caption, message, target, saveOption);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Calls the library's parameterless overload instead of passing an empty or null filter.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
