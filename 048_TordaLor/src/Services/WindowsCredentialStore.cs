/*
 * Wraps the static Meziantou.Framework.Win32.CredentialManager API behind the ICredentialManager
 * interface, so callers can depend on the interface rather than on static calls. Each method
 * passes its arguments unchanged to the library method of the same name and returns that method's
 * result. The class holds no state and needs no particular order of calls.
 */
using System.Collections.Generic;

namespace TordaLor.Services;

internal sealed class WindowsCredentialStore : ICredentialManager
{
    public void DeleteCredential(string applicationName)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(applicationName);
    }

    public void WriteCredential(string applicationName, string userName, string secret, string comment, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, comment, persistence);
    }

    public void WriteCredential(string applicationName, string userName, string secret, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, persistence);
    }

    public Meziantou.Framework.Win32.Credential ReadCredential(string applicationName)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(applicationName);
    }

    /// <summary>
    /// These optional-parameter defaults apply only when the method is called through a
    /// WindowsCredentialStore reference. Calls made through ICredentialManager use the defaults
    /// declared on the interface.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string target,
        string userName = null,
        Meziantou.Framework.Win32.CredentialSaveOption saveCredential = default)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, userName, saveCredential);
    }

    /// <summary>
    /// The owner default is a zero handle, which the library receives unchanged.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentials(nint owner = default,
        string messageText = null,
        string captionText = null,
        string userName = null,
        Meziantou.Framework.Win32.CredentialSaveOption saveCredential = default)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, messageText, captionText, userName, saveCredential);
    }

    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// The overload without a filter returns the library's full enumeration instead of a filtered
    /// list.
    /// </summary>
    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
