/*
 * Gives access to the Windows Credential Manager through the ICredentialManager interface, so
 * callers hold an instance rather than using the static Meziantou CredentialManager class. Each
 * method forwards its arguments unchanged to the matching static call and returns that call's
 * result, with no state, checks or error handling of its own.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManagerWrapper : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string username, string secret, string comment, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, username, secret, comment, persistence);
    }

    /// <summary>
    /// Same as the overload above but without a comment argument.
    /// </summary>
    public void WriteCredential(string target, string username, string secret, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, username, secret, persistence);
    }

    /// <summary>
    /// The result is nullable, so callers must handle a null credential.
    /// </summary>
    public Credential? ReadCredential(string target)
    {
        return CredentialManager.ReadCredential(target);
    }

    public CredentialResult PromptForCredentialsConsole(string target, string caption = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(target, caption, saveOption);
    }

    /// <summary>
    /// The parent window handle defaults to zero.
    /// </summary>
    public CredentialResult PromptForCredentials(nint parent = default, string? target = null, string? username = null, string? caption = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(parent, target, username, caption, saveOption);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string namePrefix)
    {
        return CredentialManager.EnumerateCredentials(namePrefix);
    }

    /// <summary>
    /// Unlike the overload above, this applies no name prefix filter.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }
}
