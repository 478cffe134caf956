/*
 * Exposes the static Windows credential store API of Meziantou.Framework.Win32 through the
 * ICredentialManager interface, forwarding every call with its arguments unchanged and holding no
 * state, so each method's results and failures are the library's own.
 */
using Meziantou.Framework.Win32;
using System;
using System.Collections.Generic;

namespace TordaLor.Services;

/// <summary>
/// Sealed and field-free, so every instance behaves identically.
/// </summary>
internal sealed class WindowsCredentialManager : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        global::Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    /// <summary>
    /// This overload also passes a comment to store with the credential; the overload below omits
    /// it.
    /// </summary>
    public void WriteCredential(string target, string username, string password, string comment, CredentialPersistence persist)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, comment, persist);
    }

    public void WriteCredential(string target, string username, string password, CredentialPersistence persist)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, persist);
    }

    public Credential ReadCredential(string target)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// The message defaults to null and the save option to its enum default, and both go to the
    /// library as given.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string target, string message = null, CredentialSaveOption saveCredential = default)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, saveCredential);
    }

    /// <summary>
    /// Every argument is optional; the defaults of zero and null pass through untouched.
    /// </summary>
    public CredentialResult PromptForCredentials(nint parent = 0, string caption = null, string message = null, string target = null, CredentialSaveOption saveCredential = default)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(parent, caption, message, target, saveCredential);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Unlike the overload above, this one passes no filter.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
