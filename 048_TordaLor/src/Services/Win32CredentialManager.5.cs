/*
 * Exposes the static Meziantou.Framework.Win32 CredentialManager through the ICredentialManager
 * interface, with every method passing its arguments straight to the library call of the same name
 * and returning its result unchanged. The class holds no state, so calls may come in any order and
 * no setup is needed first.
 */
namespace TordaLor.Services;

using System.Collections.Generic;

/// <summary>
/// Because this class implements ICredentialManager, code that depends on the interface can be
/// given another implementation instead of reaching the Windows credential store.
/// </summary>
internal sealed class Win32CredentialManager : ICredentialManager
{
    
    public void DeleteCredential(string applicationName)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(applicationName);
    }

    
    /// <summary>
    /// This overload also forwards a comment string to be stored with the credential; the overload
    /// below takes none.
    /// </summary>
    public void WriteCredential(string applicationName, string username, string password, string comment, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, username, password, comment, persistence);
    }

    
    public void WriteCredential(string applicationName, string username, string password, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, username, password, persistence);
    }

    
    public Meziantou.Framework.Win32.Credential ReadCredential(string applicationName)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(applicationName);
    }

    
    /// <summary>
    /// The defaults mean no message text is passed and the save option is Unselected unless the
    /// caller chooses otherwise.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string target, string messageText = null, Meziantou.Framework.Win32.CredentialSaveOption saveCredential = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, messageText, saveCredential);
    }

    
    /// <summary>
    /// Left at its default, owner is a zero handle, so no owner window is passed to the prompt.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentials(nint owner = default, string message = default, string userName = default, string caption = default, Meziantou.Framework.Win32.CredentialSaveOption saveCredential = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, message, userName, caption, saveCredential);
    }

    
    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    
    /// <summary>
    /// This overload passes no filter to the library, unlike the one above.
    /// </summary>
    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
