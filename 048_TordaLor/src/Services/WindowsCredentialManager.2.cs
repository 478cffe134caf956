/*
 * Exposes the static CredentialManager from Meziantou.Framework.Win32 through the
 * ICredentialManager interface, so callers work with an instance rather than the static class.
 * Each method forwards its arguments unchanged to the library method of the same name and returns
 * that method's result as is. The class holds no state, so calls need no particular order.
 */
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

    public void WriteCredential(string target, string username, string password, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, username, password, persistence);
    }

    /// <summary>
    /// The nullable result comes straight from the library, so callers must handle null themselves.
    /// </summary>
    public Credential? ReadCredential(string target)
    {
        return CredentialManager.ReadCredential(target);
    }

    public CredentialResult PromptForCredentialsConsole(
        string caption,
        string? message = null,
        CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(caption, message, saveCredential);
    }

    /// <summary>
    /// The parent handle is passed through as given, with 0 as its default.
    /// </summary>
    public CredentialResult PromptForCredentials(
        nint parent = 0,
        string? caption = null,
        string? username = null,
        string? message = null,
        CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(parent, caption, username, message, saveCredential);
    }

    /// <summary>
    /// The filter string goes to the library unchanged; the overload below it takes no filter.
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
