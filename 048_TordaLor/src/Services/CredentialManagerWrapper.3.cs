/*
 * Exposes the Windows Credential Manager operations of Meziantou.Framework.Win32 through the
 * ICredentialManager interface, forwarding each call unchanged to the static CredentialManager
 * class, so callers can depend on the interface rather than the static API.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

/// <summary>
/// Holds no fields, so instances share no state and any number can be created.
/// </summary>
internal sealed class CredentialManagerWrapper : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string username, string password, string? comment, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, username, password, comment, persistence);
    }

    public void WriteCredential(string target, string username, string password, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, username, password, persistence);
    }

    public Credential? ReadCredential(string target)
    {
        return CredentialManager.ReadCredential(target);
    }

    public CredentialResult PromptForCredentialsConsole(string target, string? message = null, CredentialSaveOption option = default)
    {
        return CredentialManager.PromptForCredentialsConsole(target, message, option);
    }

    /// <summary>
    /// The default values of parent, target, message, caption and option are passed through
    /// explicitly, so the library receives them as given here.
    /// </summary>
    public CredentialResult PromptForCredentials(nint parent = 0, string? target = null, string? message = null, string? caption = null, CredentialSaveOption option = default)
    {
        return CredentialManager.PromptForCredentials(parent, target, message, caption, option);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Without a filter argument, the library's unfiltered enumeration is used instead of the
    /// filtered overload above.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }
}
