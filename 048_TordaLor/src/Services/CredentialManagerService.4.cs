/*
 * Exposes the Windows Credential Manager through ICredentialManager by passing each call unchanged
 * to the static CredentialManager class of Meziantou.Framework.Win32, so callers can depend on an
 * interface rather than static methods. The class holds no state, and there is no try or catch, so
 * results and exceptions come straight from the library.
 */
using System.Collections.Generic;
using System.Windows;

namespace TordaLor.Services;

internal sealed class CredentialManagerService : ICredentialManager
{
    public void DeleteCredential(string applicationName)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(applicationName);
    }

    public void WriteCredential(string applicationName, string userName, string secret, string comment, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, comment, persistence);
    }

    /// <summary>
    /// Same as the overload above, but calls the library overload that takes no comment argument.
    /// </summary>
    public void WriteCredential(string applicationName, string userName, string secret, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, persistence);
    }

    public Meziantou.Framework.Win32.Credential ReadCredential(string applicationName)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(applicationName);
    }

    /// <summary>
    /// Defaults are a null user name and Unselected for the save option, and both are passed on as
    /// given.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string target, string userName = default, Meziantou.Framework.Win32.CredentialSaveOption saveCredential = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, userName, saveCredential);
    }

    /// <summary>
    /// The owner is a native window handle whose default is zero; all other arguments are forwarded
    /// unchanged.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentials(nint owner = default, string messageText = default, string captionText = default, string userName = default, Meziantou.Framework.Win32.CredentialSaveOption saveCredential = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, messageText, captionText, userName, saveCredential);
    }

    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Unlike the overload above, no filter string is passed to the library.
    /// </summary>
    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
