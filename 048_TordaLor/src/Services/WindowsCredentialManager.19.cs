/*
 * Adapts the static Windows credential store API of Meziantou.Framework.Win32 to the
 * ICredentialManager interface. Each method forwards its arguments unchanged to the static method
 * of the same name and returns its result. The class keeps no state of its own.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class WindowsCredentialManager : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        // The global:: prefix resolves from the root namespace, so no other type named
        // CredentialManager in the TordaLor namespaces can capture these calls.
        global::Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }
    public void WriteCredential(string target, string userName, string secret, string comment, CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, comment, persistence);
    }
    /// <summary>
    /// This overload passes no comment, so the library's four-argument overload decides what is
    /// stored in its place.
    /// </summary>
    public void WriteCredential(string target, string userName, string secret, CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, persistence);
    }
    public Credential ReadCredential(string target)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }
    /// <summary>
    /// A call made through ICredentialManager uses the interface's default values, not these, so
    /// both declarations must agree for direct and interface calls to behave alike.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string target, string message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, saveOption);
    }
    public CredentialResult PromptForCredentials(nint parentWindow = 0, string caption = null, string target = null, string message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(parentWindow, caption, target, message, saveOption);
    }
    /// <summary>
    /// The filter goes to the library as given, with no check here for null or empty.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }
    /// <summary>
    /// This overload takes no filter and returns whatever the library returns.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
