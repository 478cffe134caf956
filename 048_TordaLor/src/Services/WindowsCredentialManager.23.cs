/*
 * Implements ICredentialManager by forwarding every call unchanged to the static CredentialManager
 * class of Meziantou.Framework.Win32, so callers can depend on the interface instead of the static
 * API. The class holds no state, and each method passes its arguments and result straight through.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class WindowsCredentialManager : ICredentialManager
{

    public void DeleteCredential(string name)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(name);
    }

    /// <summary>
    /// Same as the overload below, but also passes a comment string to be stored with the
    /// credential.
    /// </summary>
    public void WriteCredential(string applicationName, string userName, string secret, string comment, CredentialPersistence credentialPersistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, comment, credentialPersistence);
    }

    public void WriteCredential(string applicationName, string userName, string secret, CredentialPersistence credentialPersistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, credentialPersistence);
    }

    public Credential ReadCredential(string applicationName)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(applicationName);
    }

    /// <summary>
    /// By default, message is null and the save option is Unselected; both are forwarded as given.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string target, string message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, saveOption);
    }

    /// <summary>
    /// The default owner handle is default(IntPtr), which equals IntPtr.Zero.
    /// </summary>
    public CredentialResult PromptForCredentials(IntPtr ownerWindowHandle = default, string target = null, string messageText = null, string caption = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(ownerWindowHandle, target, messageText, caption, saveOption);
    }

    /// <summary>
    /// Passes applicationName as a filter, while the parameterless overload below passes none.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string applicationName)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(applicationName);
    }

    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
