/*
 * Exposes the static Windows Credential Manager calls of Meziantou.Framework.Win32 through an
 * instance implementing ICredentialManager, with each member passing its arguments unchanged to
 * the matching library call and returning that call's result. The adapter keeps no state, so its
 * methods need no particular calling order.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string username, string password, string comment, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, username, password, comment, persistence);
    }

    public void WriteCredential(string target, string username, string secret, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, username, secret, persistence);
    }

    public Credential ReadCredential(string target)
    {
        return CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// The null! default only silences the nullable warning, so an omitted message reaches the
    /// library as null.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(
        string target,
        string message = null!,
        CredentialSaveOption saveOptions = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(target, message, saveOptions);
    }

    /// <summary>
    /// Omitted arguments are forwarded exactly as their defaults: a zero handle and null strings.
    /// </summary>
    public CredentialResult PromptForCredentials(
        nint windowHandle = 0,
        string target = null!,
        string message = null!,
        string userName = null!,
        CredentialSaveOption saveOptions = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(windowHandle, target, message, userName, saveOptions);
    }

    /// <summary>
    /// The filter string is passed unchanged to the library.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return CredentialManager.EnumerateCredentials(filter);
    }

    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }
}
