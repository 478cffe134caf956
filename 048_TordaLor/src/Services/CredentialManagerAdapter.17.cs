/*
 * Exposes the Windows Credential Manager functions from Meziantou.Framework.Win32 through the
 * ICredentialManager interface, so callers work with an instance instead of the static class.
 * Every method forwards its arguments straight to the matching static call and returns that call's
 * result unchanged. The class keeps no state and needs no particular call order.
 */
using System;
using System.Collections.Generic;

namespace TordaLor.Services;

internal sealed class CredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    /// <summary>
    /// The two WriteCredential overloads differ only in whether a comment is forwarded; neither
    /// checks its arguments, so any validation or failure comes from the library.
    /// </summary>
    public void WriteCredential(string target, string userName, string secret, string comment, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, comment, persistence);
    }

    public void WriteCredential(string target, string userName, string secret, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, persistence);
    }

    public Meziantou.Framework.Win32.Credential ReadCredential(string target)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// These defaults apply only when the call is made on the adapter type; a call through the
    /// interface uses the interface's own defaults.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string target, string message = null, Meziantou.Framework.Win32.CredentialSaveOption flags = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, flags);
    }

    public Meziantou.Framework.Win32.CredentialResult PromptForCredentials(IntPtr target = default, string captionText = null, string messageText = null, string userName = null, Meziantou.Framework.Win32.CredentialSaveOption saveCredential = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
    {
        // Arguments are passed by position with messageText before captionText, so changing either
        // signature means keeping this mapping matched.
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(target, messageText, captionText, userName, saveCredential);
    }

    /// <summary>
    /// The filter string is passed through untouched, while the parameterless overload below calls
    /// the library's unfiltered enumeration.
    /// </summary>
    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string nameFilter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(nameFilter);
    }

    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
