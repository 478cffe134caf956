/*
 * Sends each ICredentialManager call to the matching static method of
 * Meziantou.Framework.Win32.CredentialManager, which works on the Windows credential store, so
 * callers can depend on the interface instead of the static class. The adapter holds no state, and
 * arguments and results pass through unchanged.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class StaticCredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(@target);
    }

    public void WriteCredential(string target, string username, string password, string comment, CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(@target, username, password, comment, persistence);
    }
        
    /// <summary>
    /// This overload takes no comment and calls the library overload that also takes none, rather
    /// than passing a null comment.
    /// </summary>
    public void WriteCredential(string target, string username, string password, CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(@target, username, password, persistence);
    }
        
    public Credential ReadCredential(string target)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(@target);
    }
        
    /// <summary>
    /// These default values apply only when the call is made through this class type. Calls made
    /// through ICredentialManager use the defaults declared on the interface.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string caption, string message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(caption, message, saveOption);
    }
        
    public CredentialResult PromptForCredentials(nint windowHandle = default, string caption = null, string message = null, string target = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(windowHandle, caption, message, target, saveOption);

    }
        
    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }
        
    /// <summary>
    /// This overload calls the library's parameterless enumeration rather than passing a null
    /// filter to the other overload.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
