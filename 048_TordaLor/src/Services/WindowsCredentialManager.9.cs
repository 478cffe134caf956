/*
 * Gives access to the Windows credential store through the ICredentialManager interface. Every
 * call is forwarded, with its arguments unchanged, to the static CredentialManager class of
 * Meziantou.Framework.Win32. The class has no fields, so instances share no state, and the methods
 * need no particular call order.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;
using System.Security.Principal;

namespace TordaLor.Services;

internal sealed class WindowsCredentialManager : ICredentialManager
{
    /// <summary>
    /// Nothing needs setting up here, because every member delegates to static library methods.
    /// </summary>
    public WindowsCredentialManager()
    {
            
    }

    public void DeleteCredential(string target)
    {
        CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string username, string password, string comment, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, username, password, comment, persistence);
    }

    public void WriteCredential(string target, string username, string password, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, username, password, persistence);
    }

    public Credential ReadCredential(string target)
    {
        return CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// These default values apply when callers leave the arguments out. They are passed on
    /// explicitly rather than left to the library's own defaults.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string caption, string message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(caption, message, saveOption);
    }

    public CredentialResult PromptForCredentials(IntPtr parent = default(IntPtr), string caption = null, string message = null, string target = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(parent, caption, message, target, saveOption);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// This is the unfiltered variant. The overload above passes its filter string to the library
    /// without checking it.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }
}
