/*
 * Puts the static Win32 credential store calls from Meziantou.Framework.Win32 behind the
 * ICredentialManager interface, so callers can work with an instance. Each method hands its
 * arguments unchanged to the CredentialManager method of the same name and returns that method's
 * result as it is.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential(string applicationName)
    {
        CredentialManager.DeleteCredential(applicationName);
    }

    public void WriteCredential(string applicationName, string username, string password, string comment, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(applicationName, username, password, comment, persistence);
    }

    /// <summary>
    /// Same as the overload above but with no comment argument, so it reaches the library's
    /// overload that takes no comment.
    /// </summary>
    public void WriteCredential(string applicationName, string username, string password, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(applicationName, username, password, persistence);
    }

    public Credential ReadCredential(string applicationName)
    {
        return CredentialManager.ReadCredential(applicationName);
    }

    /// <summary>
    /// These optional-argument defaults apply only when the call is made through this class; a call
    /// through ICredentialManager uses the defaults declared on the interface.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string applicationName, string username = null, CredentialSaveOption options = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(applicationName, username, options);
    }

    /// <summary>
    /// When no handle is given, ownerWindowHandle is zero, and that zero is passed to the library
    /// as it is.
    /// </summary>
    public CredentialResult PromptForCredentials(nint ownerWindowHandle = default, string caption = null, string message = null, string username = null, CredentialSaveOption options = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(ownerWindowHandle, caption, message, username, options);
    }

    /// <summary>
    /// The filter string goes to the library unchanged; the parameterless overload below asks for
    /// the list with no filter.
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
