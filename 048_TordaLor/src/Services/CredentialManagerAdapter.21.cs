/*
 * Exposes the Windows credential store through ICredentialManager by forwarding each call to the
 * static CredentialManager class of Meziantou.Framework.Win32. Every method passes its arguments
 * unchanged and returns the library's result directly, with no state, caching or error handling,
 * so library exceptions reach the caller as thrown.
 */
using Meziantou.Framework.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace TordaLor.Services;
internal sealed class CredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential(string applicationName)
    {
        CredentialManager.DeleteCredential(applicationName);
    }
    public void WriteCredential(string applicationName, string userName, string secret, string comment, CredentialPersistence credentialPersistence)
    {
        CredentialManager.WriteCredential(applicationName, userName, secret, comment, credentialPersistence);
    }
    /// <summary>
    /// This overload passes no comment argument to the library.
    /// </summary>
    public void WriteCredential(string applicationName, string userName, string secret, CredentialPersistence credentialPersistence)
    {
        CredentialManager.WriteCredential(applicationName, userName, secret, credentialPersistence);
    }
    public Credential ReadCredential(string applicationName)
    {
        return CredentialManager.ReadCredential(applicationName);
    }
    /// <summary>
    /// C# takes default argument values from the static type at the call site, so calls made
    /// through ICredentialManager use the interface's defaults, not these.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string caption, string message = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(caption, message, saveCredential);
    }

    public CredentialResult PromptForCredentials(IntPtr owner = default(IntPtr), string caption = null, string message = null, string userName = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(owner, caption, message, userName, saveCredential);
    }
    public IReadOnlyList<Credential> EnumerateCredentials(string applicationName)
    {
        return CredentialManager.EnumerateCredentials(applicationName);
    }
    /// <summary>
    /// Calls the library overload without a filter argument.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }
}
