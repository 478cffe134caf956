/*
 * Exposes the Windows credential store through the ICredentialManager interface by forwarding
 * every call, unchanged and in the same argument order, to the static
 * Meziantou.Framework.Win32.CredentialManager. The class keeps no state, so calls need no order
 * and the library's results or exceptions reach the caller directly.
 */
using TordaLor.Scaffolding;
using System;

namespace TordaLor.Services;

/// <summary>
/// With no fields, every instance behaves the same, so one instance can be shared anywhere.
/// </summary>
internal sealed class WindowsCredentialStore : ICredentialManager
{
    public void DeleteCredential(string applicationName)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(applicationName);
    }

    /// <summary>
    /// This overload also passes a comment, while the next one omits it.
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
    /// C# takes optional-parameter defaults from the type the call is compiled against, so calls
    /// made through the interface use its defaults rather than these.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string target, string userName = null, Meziantou.Framework.Win32.CredentialSaveOption saveCredential = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, userName, saveCredential);
    }

    public Meziantou.Framework.Win32.CredentialResult PromptForCredentials(IntPtr owner = default, string messageText = null, string captionText = null, string userName = null, Meziantou.Framework.Win32.CredentialSaveOption saveCredential = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, messageText, captionText, userName, saveCredential);
    }

    /// <summary>
    /// The filter text goes to the library untouched, and the parameterless overload below lists
    /// without one.
    /// </summary>
    public System.Collections.Generic.IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    public System.Collections.Generic.IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
