/*
 * Exposes the static CredentialManager of Meziantou.Framework.Win32 as an ICredentialManager
 * instance, so callers can hold an object instead of calling the static class. Each method passes
 * its arguments through unchanged and returns the library's result. The class keeps no state of
 * its own.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string username, string password, string comment,
        CredentialPersistence credentialPersistence)
    {
        CredentialManager.WriteCredential(target, username, password, comment, credentialPersistence);
    }

    /// <summary>
    /// Same as the overload above but without a comment argument.
    /// </summary>
    public void WriteCredential(string target, string username, string password,
        CredentialPersistence credentialPersistence)
    {
        CredentialManager.WriteCredential(target, username, password, credentialPersistence);
    }

    /// <summary>
    /// The nullable result is returned as the library gives it, with no fallback.
    /// </summary>
    public Credential? ReadCredential(string target)
    {
        return CredentialManager.ReadCredential(target);
    }

    public CredentialResult PromptForCredentialsConsole(string caption,
        string? message = null,
        CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(caption, message, saveCredential);
    }

    /// <summary>
    /// The default owner of 0 is a null window handle, so the prompt has no parent window.
    /// </summary>
    public CredentialResult PromptForCredentials(IntPtr owner = 0,
        string? caption = null,
        string? message = null,
        string? target = null,
        CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(owner, caption, message, target, saveCredential);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Unlike the overload above, no filter is applied.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }

}
