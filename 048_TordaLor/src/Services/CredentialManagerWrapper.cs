/*
 * Passes every credential operation unchanged to the static CredentialManager of
 * Meziantou.Framework.Win32, which works with the Windows Credential Manager. Wrapping those
 * static calls behind ICredentialManager lets callers depend on an interface they can replace with
 * another implementation.
 */
using Meziantou.Framework.Win32;
using System.Collections.Generic;

namespace TordaLor.Services;

internal sealed class CredentialManagerWrapper : ICredentialManager
{
    public void DeleteCredential(string targetName)
    {
        CredentialManager.DeleteCredential(targetName);
    }

    public void WriteCredential(string targetName, string userName, string secret, string comment, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(targetName, userName, secret, comment, persistence);
    }

    /// <summary>
    /// Same as the overload above, except that no comment argument is passed to the library.
    /// </summary>
    public void WriteCredential(string targetName, string userName, string secret, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(targetName, userName, secret, persistence);
    }

    /// <summary>
    /// The nullable return means callers must handle a null Credential.
    /// </summary>
    public Credential? ReadCredential(string targetName)
    {
        return CredentialManager.ReadCredential(targetName);
    }

    /// <summary>
    /// C# takes default argument values from the type a call is written against. Calls through
    /// ICredentialManager get the interface's defaults, not the ones declared here.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string caption, string message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(caption, message, saveOption);
    }

    public CredentialResult PromptForCredentials(nint parent = 0, string caption = null, string message = null, string userName = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
       return CredentialManager.PromptForCredentials(parent, caption, message, userName, saveOption);
    }

    /// <summary>
    /// The filter goes to the library unchanged. The overload below enumerates without one.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return CredentialManager.EnumerateCredentials(filter);
    }

    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }
}
