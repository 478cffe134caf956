/*
 * Implements ICredentialManager by forwarding every call unchanged to the static CredentialManager
 * of Meziantou.Framework.Win32, so callers can depend on the interface instead of the static API.
 * The class keeps no fields, so instances share no state and need no particular call order.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class WindowsCredentialService : ICredentialManager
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
    /// Same as the overload above but without a comment argument; this calls the library's own
    /// comment-less overload rather than passing an empty comment.
    /// </summary>
    public void WriteCredential(string target, string username, string password, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, username, password, persistence);
    }

    public Credential ReadCredential(string target)
    {
        return CredentialManager.ReadCredential(target);
    }

    public CredentialResult PromptForCredentialsConsole(string caption, string username = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(caption, username, saveOption);
    }

    /// <summary>
    /// A zero ownerWindowHandle, the default, passes no owner window on to the library prompt.
    /// </summary>
    public CredentialResult PromptForCredentials(nint ownerWindowHandle = 0, string caption = null, string message = null, string username = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(ownerWindowHandle, caption, message, username, saveOption);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string target)
    {
        return CredentialManager.EnumerateCredentials(target);
    }

    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }
}
