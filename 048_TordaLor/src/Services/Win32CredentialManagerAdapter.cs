/*
 * Forwards every ICredentialManager member unchanged to the matching static method of the
 * Meziantou.Framework.Win32 CredentialManager, so callers can depend on an interface and swap in
 * another implementation. The class holds no state, and arguments, results and any exceptions pass
 * straight through.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;
using Credential = Meziantou.Framework.Win32.Credential;

namespace TordaLor.Services;

internal sealed class Win32CredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string user, string password, string comment, CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, user, password, comment, persistence);
    }

    public void WriteCredential(string target, string user, string password, CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, user, password, persistence);
    }

    public Credential ReadCredential(string target)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// Optional-parameter defaults are chosen by the compile-time type at the call site, so calls
    /// made through ICredentialManager use the interface's defaults, not these.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string target, string caption = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, caption, saveOption);
    }

    public CredentialResult PromptForCredentials(nint parent = 0, string target = null, string message = null, string caption = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(parent, target, message, caption, saveOption);
    }

    /// <summary>
    /// The filter string goes to the library untouched, and this class does no matching of its own.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
