using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

/// <summary>
/// Implements ICredentialManager as an instance whose every member forwards its arguments unchanged
/// to the static Meziantou CredentialManager, with no extra state, checks or exception handling.
/// </summary>
internal sealed class CredentialManagerBridge : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        // Any failure surfaces directly from the library call, since nothing here catches it.
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string username, string password, string comment, CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, comment, persistence);
    }

    /// <summary>
    /// Forwards to the library overload that takes no comment, rather than passing an empty comment
    /// to the other overload.
    /// </summary>
    public void WriteCredential(string target, string username, string password, CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, persistence);
    }

    public Credential ReadCredential(string target)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// The defaults (null username, Unselected save option) are handed to the library as they are.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string target, string username = default(string), CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, username, saveOption);
    }

    /// <summary>
    /// Every parameter is optional; an omitted parent passes IntPtr.Zero through to the library.
    /// </summary>
    public CredentialResult PromptForCredentials(IntPtr parent = default(IntPtr), string target = default(string), string caption = default(string), string message = default(string), CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(parent, target, caption, message, saveOption);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Forwards to the library overload that takes no filter.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
