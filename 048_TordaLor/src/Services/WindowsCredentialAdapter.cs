/*
 * Exposes the static Windows credential store API of Meziantou.Framework.Win32 through the
 * ICredentialManager interface, so callers work with an instance instead of the static class. Each
 * method passes its arguments straight to the static method of the same name and returns that
 * method's result unchanged. The adapter keeps no state, so calls need no order.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;
using TordaLor.Services;

namespace TordaLor.Services;

internal sealed class WindowsCredentialAdapter : ICredentialManager
{
    public void DeleteCredential(string applicationName)
    {
        // Removes the stored credential whose target name is applicationName.
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(applicationName);
    }

    public void WriteCredential(string applicationName, string userName, string password, string instance,
        CredentialPersistence persistence)
    {
        // Passes instance as the fourth argument, which the shorter overload below leaves out.
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, password, instance,
            persistence);
    }

    /// <summary>
    /// Like the overload above, but stores no comment with the secret.
    /// </summary>
    public void WriteCredential(string applicationName, string userName, string secret, CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, persistence);
    }

    public Credential ReadCredential(string applicationName)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(applicationName);
    }

    public CredentialResult PromptForCredentialsConsole(string target, string password = null,
        CredentialSaveOption save = default)
    {
        // The defaults (no password, default save option) are passed on as they are.
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, password, save);
    }

    public CredentialResult PromptForCredentials(nint owner = 0, string messageText = null, string captionText = null,
        string userName = null,
        CredentialSaveOption saveCredential = default)
    {
        // owner defaults to 0, a null window handle, so the dialog opens without a parent window.
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, messageText, captionText,
            userName,
            saveCredential);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        // Returns only the credentials that match filter, while the overload below returns all of
        // them.
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
