/*
 * Exposes the Windows credential store through ICredentialManager by forwarding every call to the
 * static CredentialManager of Meziantou.Framework.Win32. The adapter keeps no state, so each
 * method passes its arguments through unchanged, returns the library's result, and may be called
 * in any order.
 */
namespace TordaLor.Services;

internal sealed class Win32CredentialAdapter : ICredentialManager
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
    /// This overload has no comment argument, so it calls the library overload that takes none
    /// instead of passing null.
    /// </summary>
    public void WriteCredential(string applicationName, string userName, string secret, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, persistence);
    }

    public Meziantou.Framework.Win32.Credential ReadCredential(string applicationName)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(applicationName);
    }

    /// <summary>
    /// These defaults apply only when callers hold this class type; calls made through
    /// ICredentialManager use the defaults declared on the interface.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string target, string userName = null, Meziantou.Framework.Win32.CredentialSaveOption saveCredential = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, userName, saveCredential);
    }

    /// <summary>
    /// An owner of 0 passes no parent window handle.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentials(nint owner = 0, string messageText = null, string captionText = null, string userName = null, Meziantou.Framework.Win32.CredentialSaveOption saveCredential = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, messageText, captionText, userName, saveCredential);
    }

    public System.Collections.Generic.IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Calls the library with no filter argument at all, rather than forwarding an empty or null
    /// filter.
    /// </summary>
    public System.Collections.Generic.IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
