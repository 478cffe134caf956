/*
 * Implements ICredentialManager by passing every call unchanged to the static CredentialManager of
 * Meziantou.Framework.Win32 and returning its result as is. No state is kept between calls, so
 * code holding an ICredentialManager instance reaches the library's static methods through it.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManagerForwarder : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        // The global:: prefix resolves the name from the root namespace, so a type called
        // CredentialManager inside TordaLor cannot be picked instead.
        global::Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string username, string secret, string comment,
        CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, secret, comment,
            persistence);
    }

    /// <summary>
    /// This overload takes no comment argument and goes to the library's matching overload rather
    /// than to the one above.
    /// </summary>
    public void WriteCredential(string target, string username, string secret,
        CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, secret, persistence);
    }

    public Credential ReadCredential(string target)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// Optional-parameter defaults are taken from the static type at the call site, so calls made
    /// through ICredentialManager use the interface's defaults, not these.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string message, string target = null,
        CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(message, target,
            saveCredential);
    }

    /// <summary>
    /// The same rule applies to these defaults.
    /// </summary>
    public CredentialResult PromptForCredentials(nint ownerWindowHandle = 0, string target = null,
        string message = null, string username = null,
        CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(ownerWindowHandle, target,
            message, username, saveCredential);
    }

    /// <summary>
    /// The filter string goes to the library unchanged; the overload below passes none.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
