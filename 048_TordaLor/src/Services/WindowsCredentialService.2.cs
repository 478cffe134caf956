/*
 * Exposes the Windows Credential Manager through ICredentialManager by forwarding each call
 * unchanged to the static Meziantou.Framework.Win32.CredentialManager class. The service has no
 * fields, so instances share no state and calls need no set order. Results and exceptions come
 * straight from the library.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class WindowsCredentialService : ICredentialManager
{
    public WindowsCredentialService()
    {
    }

    public void DeleteCredential(string target)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    /// <summary>
    /// The two WriteCredential overloads differ only in whether a comment is passed on.
    /// </summary>
    public void WriteCredential(string target, string username, string password, string comment, CredentialPersistence persist)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, comment, persist);
    }

    public void WriteCredential(string target, string username, string password, CredentialPersistence persist)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, persist);
    }

    public Credential ReadCredential(string target)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// Defaults written here apply only when the caller's reference is of this class type. Calls
    /// through the interface use the interface's defaults.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string caption, string message = null, CredentialSaveOption option = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(caption, message, option);
    }

    public CredentialResult PromptForCredentials(IntPtr owner = default, string caption = null, string message = null, string target = null, CredentialSaveOption option = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, caption, message, target, option);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Calls the library's parameterless form instead of passing any filter value.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
