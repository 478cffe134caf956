/*
 * Wraps the static Meziantou.Framework.Win32 CredentialManager behind the ICredentialManager
 * interface, so callers depend on an instance they can substitute. Each member passes its
 * arguments to the library method of the same name and returns that method's result. The class
 * holds no fields, so its calls share no state and need no set order.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential(string applicationName)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(applicationName);
    }

    public void WriteCredential(string applicationName, string userName, string secret, string comment, CredentialPersistence credentialPersistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, comment, credentialPersistence);
    }

    /// <summary>
    /// Same as the overload above but without a comment argument.
    /// </summary>
    public void WriteCredential(string applicationName, string userName, string secret, CredentialPersistence credentialPersistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, credentialPersistence);
    }

    public Credential ReadCredential(string applicationName)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(applicationName);
    }

    /// <summary>
    /// Default values for the message and save option are passed on as they are, not replaced here.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string consoleCaption, string consoleMessage = null, CredentialSaveOption saveCredential = default)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(consoleCaption, consoleMessage, saveCredential);
    }

    /// <summary>
    /// The parameters are declared caption before message, but the call below passes message before
    /// caption.
    /// </summary>
    public CredentialResult PromptForCredentials(nint owner = default,
        string captionText = null,
        string messageText = null,
        string targetName = null,
        CredentialSaveOption saveCredential = default)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, messageText, captionText, targetName, saveCredential);
    }

    /// <summary>
    /// Passes the filter string through untouched; the overload below takes no filter.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
