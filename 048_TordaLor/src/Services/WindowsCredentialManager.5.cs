/*
 * Exposes the Windows credential store through the ICredentialManager interface by forwarding each
 * call, with its arguments unchanged, to the static CredentialManager of
 * Meziantou.Framework.Win32. The class holds no state, so calls need no order.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class WindowsCredentialManager : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string username, string password, string comment, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, username, password, comment, persistence);
    }

    /// <summary>
    /// Same as the overload above, minus the comment argument.
    /// </summary>
    public void WriteCredential(string target, string username, string password, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, username, password, persistence);
    }

    /// <summary>
    /// The nullable result is passed straight through to the caller.
    /// </summary>
    public Credential? ReadCredential(string target)
    {
        return CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// Console prompt; by default the save option starts unselected.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string target, string? message = null, CredentialSaveOption saveCredentialOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(target, message, saveCredentialOption);
    }

    /// <summary>
    /// Windowed prompt; ownerWindow defaults to a zero handle, meaning no owner window.
    /// </summary>
    public CredentialResult PromptForCredentials(IntPtr ownerWindow = default, string? targetName = null, string? message = null, string? caption = null, CredentialSaveOption saveCredentialOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(ownerWindow, targetName, message, caption, saveCredentialOption);
    }

    /// <summary>
    /// Passes the filter string to the library unchanged.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Overload with no filter.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }
}
