/*
 * Exposes the Windows credential store, via the Meziantou.Framework.Win32 CredentialManager static
 * class, as an ICredentialManager instance. Each method passes its arguments unchanged to the
 * library method of the same name and returns its result. Nothing here catches exceptions, so
 * library errors reach the caller.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;
using TordaLor;

namespace TordaLor.Services;

/// <summary>
/// Holds no fields, so any two instances behave identically.
/// </summary>
internal sealed class CredentialManagerAdapter : ICredentialManager
{
    public CredentialManagerAdapter()
    {
    }

    public void DeleteCredential(string target)
    {
        // The global:: prefix resolves the name from the root namespace, binding to the library's
        // static class rather than any same-named type reachable from TordaLor.
        global::Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string userName, string password, string comment, CredentialPersistence persist)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, password, comment, persist);
    }

    /// <summary>
    /// Calls the library's four-argument overload directly instead of passing a null comment to the
    /// five-argument one.
    /// </summary>
    public void WriteCredential(string target, string userName, string password, CredentialPersistence persist)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, password, persist);
    }

    public Credential ReadCredential(string target)
    {
        return  global::Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// Default values bind at the call site from the static type, so calls through
    /// ICredentialManager use that interface's defaults instead of these.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string target, string errorMessage = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, errorMessage, saveOption);
    }

    /// <summary>
    /// The window handle defaults to zero.
    /// </summary>
    public CredentialResult PromptForCredentials(nint window = default, string captionText = null, string messageText = null, string target = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(window, captionText, messageText, target, saveOption);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string target)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(target);
    }

    /// <summary>
    /// Calls the library's parameterless overload rather than passing a null target.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
