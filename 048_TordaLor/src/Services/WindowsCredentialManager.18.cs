/*
 * Implements ICredentialManager by passing every call unchanged to the matching static method of
 * the Meziantou.Framework.Win32 CredentialManager and returning its result. The class holds no
 * fields, so all instances behave alike, and any ordering or failure rules are those of the
 * library.
 */
using Meziantou.Framework.Win32;
using System.Collections.Generic;

namespace TordaLor.Services;

internal sealed class WindowsCredentialManager : ICredentialManager
{
    public void DeleteCredential(string applicationName)
    {
        // The global:: prefix makes the name bind to the library type rather than any
        // CredentialManager visible from TordaLor.Services, so keep it on every call here.
        global::Meziantou.Framework.Win32.CredentialManager.DeleteCredential(applicationName);
    }

    /// <summary>
    /// Overload that stores a comment with the credential; the overload below omits the comment
    /// argument.
    /// </summary>
    public void WriteCredential(string applicationName, string userName, string password, string comment,
        CredentialPersistence credentialPersistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, password, comment, credentialPersistence);
    }

    public void WriteCredential(string applicationName, string userName, string password, CredentialPersistence credentialPersistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, password, credentialPersistence);
    }

    public Credential ReadCredential(string applicationName)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.ReadCredential(applicationName);
    }

    /// <summary>
    /// These defaults apply only when the call is made through this class type; calls made through
    /// ICredentialManager use whatever defaults the interface declares.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string caption, string message = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(caption, message, saveCredential);
    }

    /// <summary>
    /// The default owner handle is zero; every argument goes to the library as given.
    /// </summary>
    public CredentialResult PromptForCredentials(nint ownerWindowHandle = default, string targetName = null, string message = null, string caption = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(ownerWindowHandle, targetName, message, caption, saveCredential);
    }

    /// <summary>
    /// The filter goes to the library as given; the parameterless overload below lists credentials
    /// without one.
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
