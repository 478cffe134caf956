/*
 * Each method forwards its arguments unchanged to the matching static method of
 * Meziantou.Framework.Win32.CredentialManager and returns that result as is, so callers can use
 * the ICredentialManager interface.
 */
using System;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

/// <summary>
/// Has no fields, so instances hold no state and any number of them behave the same.
/// </summary>
internal sealed class CredentialManagerAdapter : ICredentialManager
{ 
    public void DeleteCredential(string target)
    {
        // Nothing here catches exceptions, so any failure from the library reaches the caller.
        global::Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string username, string password, string comment, global::Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, comment, persistence);
    }

    /// <summary>
    /// Calls the library's overload that takes no comment, rather than passing a null comment.
    /// </summary>
    public void WriteCredential(string target, string username, string password, global::Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, persistence);
    }

    public global::Meziantou.Framework.Win32.Credential ReadCredential(string target)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// When called through ICredentialManager, C# uses the interface's default values, not these.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string target, string? message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, saveOption);
    }

    public CredentialResult PromptForCredentials(IntPtr owner = default, string? caption = null, string? message = null, string? target = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, caption, message, target, saveOption);
    }

    /// <summary>
    /// Returns only credentials matching target, while the parameterless overload below returns all
    /// of them.
    /// </summary>
    public System.Collections.Generic.IReadOnlyList<Credential> EnumerateCredentials(string target)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(target);
    }

    public System.Collections.Generic.IReadOnlyList<Credential> EnumerateCredentials()
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
