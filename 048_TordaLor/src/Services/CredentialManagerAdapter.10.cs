/*
 * Passes every ICredentialManager call straight to the static credential API of
 * Meziantou.Framework.Win32, with arguments and results unchanged. The class keeps no state, so
 * its methods can be called in any order and each call acts at once on the Windows credential
 * store.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

/// <summary>
/// Callers depend on the interface, so another store only needs another ICredentialManager
/// implementation.
/// </summary>
internal sealed class CredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string userName, string secret, string comment, CredentialPersistence credentialPersistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, comment, credentialPersistence);
    }

    /// <summary>
    /// This overload takes no comment and leaves that choice to the library's matching overload.
    /// </summary>
    public void WriteCredential(string target, string userName, string secret, CredentialPersistence credentialPersistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, credentialPersistence);
    }

    public Meziantou.Framework.Win32.Credential ReadCredential(string target)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    public CredentialResult PromptForCredentialsConsole(string target, string messageText = null, CredentialSaveOption credentialSaveOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, messageText, credentialSaveOption);
    }

    /// <summary>
    /// A zero handle passes no parent window, and the save checkbox starts unselected unless the
    /// caller chooses otherwise.
    /// </summary>
    public CredentialResult PromptForCredentials(nint parentWindowHandle = 0, string target = null, string messageText = null, string caption = null, CredentialSaveOption credentialSaveOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(parentWindowHandle, target, messageText, caption, credentialSaveOption);
    }

    /// <summary>
    /// The filter goes to the library as given, while the overload below lists credentials without
    /// one.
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
