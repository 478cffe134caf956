/*
 * Exposes the static Windows credential store calls of Meziantou.Framework.Win32 through the
 * ICredentialManager interface, so callers depend on an instance they can swap. Every method
 * passes its arguments unchanged to the static method of the same name and returns its result, and
 * no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class Win32CredentialManager : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    /// <summary>
    /// This overload and the next one both write under target, and they differ only in whether a
    /// comment is stored.
    /// </summary>
    public void WriteCredential(string target, string username, string password, string comment, CredentialPersistence persist)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, comment, persist);
    }

    public void WriteCredential(string target, string username, string password, CredentialPersistence persist)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, persist);
    }

    /// <summary>
    /// The nullable return type lets callers receive null from the static read.
    /// </summary>
    public Credential? ReadCredential(string target)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    public CredentialResult PromptForCredentialsConsole(string target, string? message = null, CredentialSaveOption saveCredentialsOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, saveCredentialsOption);
    }

    /// <summary>
    /// Omitted arguments take the defaults declared here, and owner defaults to IntPtr.Zero.
    /// </summary>
    public CredentialResult PromptForCredentials(IntPtr owner = default, string? caption = null, string? message = null, string? userName = null, CredentialSaveOption saveCredentialsOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, caption, message, userName, saveCredentialsOption);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Unlike the overload above, this one passes no filter.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
