/*
 * Implements ICredentialManager by forwarding every call, unchanged, to the static
 * Meziantou.Framework.Win32.CredentialManager class, which works with the Windows Credential
 * Manager. The class holds no state, so code written against the interface is not bound to the
 * static API and can be given another implementation.
 */
using System.Collections.Generic;

namespace TordaLor.Services;

internal sealed class CredentialManagerService : ICredentialManager
{
    public void DeleteCredential(string applicationName)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(applicationName);
    }

    /// <summary>
    /// The two WriteCredential overloads differ only in the comment argument, and both pass their
    /// values straight through.
    /// </summary>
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
    /// These optional defaults apply only when the call is made through this class. C# binds
    /// optional values from the static type at the call site, so calls made through the interface
    /// use the interface's own defaults.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string target, string userName = default(string), Meziantou.Framework.Win32.CredentialSaveOption saveCredential = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, userName, saveCredential);
    }

    /// <summary>
    /// A zero owner handle is the default, and it is passed on unchanged along with the optional
    /// texts.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentials(nint owner = default(nint), string messageText = default(string), string captionText = default(string), string userName = default(string), Meziantou.Framework.Win32.CredentialSaveOption saveCredential = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, messageText, captionText, userName, saveCredential);
    }

    /// <summary>
    /// Returns the library's list directly, without checking or changing the filter string here.
    /// </summary>
    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
