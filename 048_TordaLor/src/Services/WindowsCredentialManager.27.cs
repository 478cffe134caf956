/*
 * Exposes Windows credential storage through the ICredentialManager interface by handing every
 * call, with its arguments unchanged, to the static CredentialManager of
 * Meziantou.Framework.Win32. The class keeps no fields, so calls share no state and need no
 * particular order, and results and exceptions come straight from the library.
 */
using Meziantou.Framework.Win32;
using System.Collections.Generic;

namespace TordaLor.Services;

internal sealed class WindowsCredentialManager : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string userName, string password, string comment, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, userName, password, comment, persistence);
    }

    /// <summary>
    /// Sends no comment at all, so it calls the library's four-argument overload rather than
    /// passing a placeholder comment to the five-argument one.
    /// </summary>
    public void WriteCredential(string target, string userName, string password, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, userName, password, persistence);
    }

    public Credential ReadCredential(string target)
    {
        return CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// Console variant of the prompt; like the windowed prompt below, saveOption defaults to
    /// Unselected.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string captionText, string messageText = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(captionText, messageText, saveOption);
    }

    /// <summary>
    /// The owner handle defaults to zero (default(nint)), and each default reaches the library
    /// exactly as written here.
    /// </summary>
    public CredentialResult PromptForCredentials(nint ownerWindowHandle = default(nint), string captionText = null, string messageText = null, string userName = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(ownerWindowHandle, captionText, messageText, userName, saveOption);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Unlike the filtered overload, passes no filter.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }
}
