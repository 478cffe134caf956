/*
 * Implements ICredentialManager by forwarding each call unchanged to the static
 * Meziantou.Framework.Win32 CredentialManager, so callers can depend on an interface instead of a
 * static API; it holds no state.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManager : ICredentialManager
{
    public void DeleteCredential(string applicationName)
    {
        // The full namespace is required here and below because this class is also named
        // CredentialManager, so an unqualified call would bind to this class.
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(applicationName);
    }

    public void WriteCredential(string applicationName, string userName, string secret, string? comment, CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, comment, persistence);
    }
    
    public void WriteCredential(string applicationName, string userName, string secret, CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, persistence);
    }

    public Credential ReadCredential(string applicationName)
    {
        // The ! operator only suppresses the nullable warning, so a null returned by the library
        // reaches callers as is.
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(applicationName)!;
    }

    public CredentialResult PromptForCredentialsConsole(string target, string? userName = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, userName, saveCredential);
    }

    /// <summary>
    /// The default owner of 0 passes a null window handle to the dialog.
    /// </summary>
    public CredentialResult PromptForCredentials(nint owner = 0, string? messageText = null, string? captionText = null, string? userName = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, messageText, captionText, userName, saveCredential);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }
    
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
