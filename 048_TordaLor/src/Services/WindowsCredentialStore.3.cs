/*
 * Exposes the static CredentialManager of Meziantou.Framework.Win32 through the ICredentialManager
 * interface. Each method passes its arguments unchanged to the library method of the same name and
 * returns the library's result as it is. The class holds no fields, so calls can come in any
 * order.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class WindowsCredentialStore : ICredentialManager
{
    public void DeleteCredential(string applicationName)
    {
        // The global:: prefix binds the name to the library class. Without it, a CredentialManager
        // type in TordaLor.Services or a parent namespace would be found first.
        global::Meziantou.Framework.Win32.CredentialManager.DeleteCredential(applicationName);
    }

    /// <summary>
    /// This overload passes a comment along with the credential. The overload below leaves it out,
    /// and the library picks which form to use.
    /// </summary>
    public void WriteCredential(string applicationName, string userName, string secret, string comment, CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, comment, persistence);
    }

    public void WriteCredential(string applicationName, string userName, string secret, CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, persistence);
    }

    public Credential ReadCredential(string applicationName)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.ReadCredential(applicationName);
    }

    public CredentialResult PromptForCredentialsConsole(string applicationName, string userName = null, CredentialSaveOption saveCredentialsOption = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(applicationName, userName, saveCredentialsOption);
    }

    /// <summary>
    /// The defaults, a zero window handle, null texts and Unselected, are passed through as they
    /// stand, so the library decides what each one means.
    /// </summary>
    public CredentialResult PromptForCredentials(nint ownerWindowHandle = default, string messageText = null, string captionText = null, string userName = null, CredentialSaveOption saveCredentialsOption = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(ownerWindowHandle, messageText, captionText, userName, saveCredentialsOption);
    }

    /// <summary>
    /// Returns the library's list directly, with no filtering or copying here; the overload below
    /// passes no filter.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
