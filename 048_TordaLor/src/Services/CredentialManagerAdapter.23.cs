/*
 * Implements ICredentialManager by forwarding each call, with its arguments unchanged, to the
 * static CredentialManager class of Meziantou.Framework.Win32. Callers can then depend on the
 * interface instead of the static API. The adapter keeps no state, so calls can come in any order.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string userName, string password, string comment, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, userName, password, comment, persistence);
    }

    public void WriteCredential(string target, string userName, string password, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, userName, password, persistence);
    }

    /// <summary>
    /// The result may be null, as the annotation marks, so callers must check it before use.
    /// </summary>
    [CanBeNull]
    public Credential ReadCredential(string target)
    {
        return CredentialManager.ReadCredential(target);
    }

    public CredentialResult PromptForCredentialsConsole(string target, string caption = null, CredentialSaveOption option = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(target, caption, option);
    }

    /// <summary>
    /// The default argument values declared here are the ones passed on to the library.
    /// </summary>
    public CredentialResult PromptForCredentials(nint ownerWindowHandle = 0, string caption = null, string message = null, string target = null, CredentialSaveOption option = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(ownerWindowHandle, caption, message, target, option);
    }

    /// <summary>
    /// The filter string goes to the library as given; the parameterless overload below passes no
    /// filter.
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
