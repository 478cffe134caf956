/*
 * Exposes the static CredentialManager of Meziantou.Framework.Win32 through the ICredentialManager
 * interface, so callers work with an instance instead of the static class. Every member passes its
 * arguments through unchanged and returns the library's result, with no state or checks of its
 * own.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class WindowsCredentialManager : ICredentialManager
{
    public WindowsCredentialManager()
    {
    }

    public void DeleteCredential(string applicationName) => CredentialManager.DeleteCredential(applicationName);

    /// <summary>
    /// The two overloads differ only in whether a comment is passed on.
    /// </summary>
    public void WriteCredential(string applicationName, string userName, string secret, string comment, CredentialPersistence persistence) => CredentialManager.WriteCredential(applicationName, userName, secret, comment, persistence);
    public void WriteCredential(string applicationName, string userName, string secret, CredentialPersistence persistence) => CredentialManager.WriteCredential(applicationName, userName, secret, persistence);

    public Credential ReadCredential(string applicationName) => CredentialManager.ReadCredential(applicationName);

    public CredentialResult PromptForCredentialsConsole(string target, string userName = null, CredentialSaveOption saveCredential = default) => CredentialManager.PromptForCredentialsConsole(target, userName, saveCredential);
    /// <summary>
    /// The defaults (owner 0, null texts, default save option) are forwarded as they are, so the
    /// library decides how zero or null is handled.
    /// </summary>
    public CredentialResult PromptForCredentials(nint owner = 0, string messageText = null, string captionText = null, string userName = null, CredentialSaveOption saveCredential = default) => CredentialManager.PromptForCredentials(owner, messageText, captionText, userName, saveCredential);
    public IReadOnlyList<Credential> EnumerateCredentials(string filter) => CredentialManager.EnumerateCredentials(filter);

    /// <summary>
    /// The overload above passes its filter straight through; this one passes none.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials() => CredentialManager.EnumerateCredentials();
}
