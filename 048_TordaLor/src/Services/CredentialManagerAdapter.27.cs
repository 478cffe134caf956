/*
 * Forwards each ICredentialManager call unchanged to the static CredentialManager class of
 * Meziantou.Framework.Win32, so callers can depend on the interface and swap in another
 * implementation. The adapter holds no state and adds no checks, so null handling, missing targets
 * and exceptions all behave as the library does.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManagerAdapter : ICredentialManager
{
    /// <summary>
    /// Filters by target; the parameterless overload below returns every stored credential.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string target)
    {
        return CredentialManager.EnumerateCredentials(target);
    }

    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }

    public void DeleteCredential(string target)
    {
        CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string userName, string password, string comment,
        CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, userName, password, comment, persistence);
    }

    /// <summary>
    /// Same as the overload above, but no comment is passed.
    /// </summary>
    public void WriteCredential(string target, string userName, string password,
        CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, userName, password, persistence);
    }

    public Credential ReadCredential(string target)
    {
        return CredentialManager.ReadCredential(target);
    }

    public CredentialResult PromptForCredentialsConsole(string message, string userName = null,
        CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(message, userName, saveOption);
    }

    /// <summary>
    /// Every argument, including the defaults, is passed straight through in the same order.
    /// </summary>
    public CredentialResult PromptForCredentials(nint parentWindowHandle = default, string message = null, string userName = null,
        string targetName = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(parentWindowHandle, message, userName, targetName,
            saveOption);
    }
}
