/*
 * Gives access to the Windows credential store, through the static
 * Meziantou.Framework.Win32.CredentialManager class, behind the ICredentialManager interface. Each
 * method passes its arguments unchanged to the static method of the same name and returns that
 * method's result. No state, checks or error handling are added, so code that holds an
 * ICredentialManager can be given another implementation.
 */
using System;

namespace TordaLor.Services;

/// <summary>
/// Holds no fields, so one instance can be shared. Any exception thrown by the static class reaches
/// the caller unchanged.
/// </summary>
internal sealed class CredentialManagerAdapter : ICredentialManager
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
    /// Same as the overload above, minus the comment argument, which is left to the static class's
    /// own overload.
    /// </summary>
    public void WriteCredential(string applicationName, string userName, string secret, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, persistence);
    }

    public Meziantou.Framework.Win32.Credential ReadCredential(string applicationName)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(applicationName);
    }

    public Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string target, string userName = null, Meziantou.Framework.Win32.CredentialSaveOption saveCredential = default(Meziantou.Framework.Win32.CredentialSaveOption))
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, userName, saveCredential);
    }

    public Meziantou.Framework.Win32.CredentialResult PromptForCredentials(IntPtr owner = default(IntPtr), string messageText = null, string captionText = null, string userName = null, Meziantou.Framework.Win32.CredentialSaveOption saveCredential = default(Meziantou.Framework.Win32.CredentialSaveOption))
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, messageText, captionText, userName, saveCredential);
    }

    public System.Collections.Generic.IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Unlike the overload above, this one passes no filter string.
    /// </summary>
    public System.Collections.Generic.IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
