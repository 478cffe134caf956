/*
 * Forwards each ICredentialManager operation unchanged to the static CredentialManager of
 * Meziantou.Framework.Win32, which reads and writes the Windows credential store and shows its
 * credential prompts. The class keeps no state of its own, so calls need no particular order, and
 * results, nulls and exceptions reach callers straight from the library.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class WindowsCredentialStore : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        CredentialManager.DeleteCredential(target);
    }

    /// <summary>
    /// The two WriteCredential overloads differ only in whether a comment is stored alongside the
    /// secret.
    /// </summary>
    public void WriteCredential(string target, string username, string secret, string comment, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, username, secret, comment, persistence);
    }

    public void WriteCredential(string target, string userName, string secret, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, userName, secret, persistence);
    }

    public Credential ReadCredential(string applicationName)
    {
        return CredentialManager.ReadCredential(applicationName);
    }

    public CredentialResult PromptForCredentialsConsole(string message, string userName = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(message, userName, saveCredential);
    }

    /// <summary>
    /// ownerWindowHandle defaults to zero and is passed through as is, along with every other
    /// argument.
    /// </summary>
    public CredentialResult PromptForCredentials(nint ownerWindowHandle = default, string message = null, string captionText = null, string userName = null, CredentialSaveOption saveCredentialOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(ownerWindowHandle, message, captionText, userName, saveCredentialOption);
    }

    /// <summary>
    /// The filter goes to the library unchanged, while the overload below enumerates with no filter
    /// at all.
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
