/*
 * Exposes the static Windows credential-store calls of Meziantou.Framework.Win32.CredentialManager
 * as instance methods behind ICredentialManager. Each method forwards its arguments unchanged and
 * returns the library's result, and the class holds no state of its own.
 */
using System.Collections.Generic;

namespace TordaLor.Services;

/// <summary>
/// Nothing is checked or caught here, so null targets, missing entries and failures behave exactly
/// as the library call does.
/// </summary>
internal sealed class CredentialManager : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        global::Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    /// <summary>
    /// This overload passes a comment along with the secret; the one below omits it.
    /// </summary>
    public void WriteCredential(string target, string userName, string secret, string comment, global::Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, comment, persistence);
    }

    public void WriteCredential(string target, string userName, string password, global::Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, password, persistence);
    }

    public global::Meziantou.Framework.Win32.Credential ReadCredential(string target)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// Omitted arguments reach the library as null for the user name and as the enum's zero value
    /// for the save option.
    /// </summary>
    public global::Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string target, string userName = default, global::Meziantou.Framework.Win32.CredentialSaveOption saveCredential = default)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, userName, saveCredential);
    }

    /// <summary>
    /// The owner handle defaults to zero and, like the texts, is forwarded as given.
    /// </summary>
    public global::Meziantou.Framework.Win32.CredentialResult PromptForCredentials(nint owner = default, string captionText = default, string userName = default, string messageText = default, global::Meziantou.Framework.Win32.CredentialSaveOption saveCredential = default)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, captionText, userName, messageText, saveCredential);
    }

    /// <summary>
    /// Passes the filter through, while the overload below lists every credential.
    /// </summary>
    public IReadOnlyList<global::Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    public IReadOnlyList<global::Meziantou.Framework.Win32.Credential> EnumerateCredentials()
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
