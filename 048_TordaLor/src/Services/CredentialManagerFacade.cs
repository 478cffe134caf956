/*
 * Exposes the Windows Credential Manager calls of the Meziantou.Framework.Win32 library through
 * the ICredentialManager interface, so callers can hold an instance instead of calling the
 * library's static CredentialManager class directly. Every method passes its arguments unchanged
 * to the static method of the same name and returns its result. The class adds no state, caching
 * or error handling, so exceptions and null results reach callers exactly as the library produces
 * them.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManagerFacade : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string username, string password, string comment, CredentialPersistence credentialPersistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, comment, credentialPersistence);
    }

    /// <summary>
    /// Same as the overload above but without a comment argument.
    /// </summary>
    public void WriteCredential(string target, string username, string password, CredentialPersistence credentialPersistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, credentialPersistence);
    }

    /// <summary>
    /// The nullable result is null when the library finds no credential for this target.
    /// </summary>
    public Credential? ReadCredential(string target)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    public CredentialResult? PromptForCredentialsConsole(string caption, string? message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(caption, message, saveOption);
    }

    /// <summary>
    /// A hwndParent of zero passes no owner window to the Windows dialog.
    /// </summary>
    public CredentialResult? PromptForCredentials(nint hwndParent = 0, string? captionText = null, string? messageText = null, string? target = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(hwndParent, captionText, messageText, target, saveCredential);
    }

    /// <summary>
    /// The target is handed to the library as a filter on which credentials are listed.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string target)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(target);
    }

    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
