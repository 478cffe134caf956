/*
 * Exposes the Windows credential store through the ICredentialManager interface by passing each
 * call straight to the static Meziantou CredentialManager. No state is kept and no order of calls
 * is required, so results, exceptions and empty lookups come straight from the library.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

/// <summary>
/// Every member forwards its arguments unchanged, so any validation of targets happens in the
/// library, not here.
/// </summary>
internal sealed class WindowsCredentialManager : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        // The global:: qualifier resolves the name from the root namespace, so no type visible
        // from TordaLor.Services can capture the CredentialManager lookup.
        global::Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string userName, string secret, string description, CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, description, persistence);
    }

    /// <summary>
    /// Same as the overload above except that no description argument is passed on.
    /// </summary>
    public void WriteCredential(string target, string userName, string secret, CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, persistence);
    }

    public global::Meziantou.Framework.Win32.Credential ReadCredential(string target)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// C# takes default argument values from the type used at the call site, so callers holding an
    /// ICredentialManager get the interface's defaults rather than these.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string target, string message = null, CredentialSaveOption option = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, option);
    }

    public CredentialResult PromptForCredentials(IntPtr target = default, string caption = null, string message = null, string userName = null, CredentialSaveOption option = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(target, caption, message, userName, option);
    }

    /// <summary>
    /// The filter is passed on untouched, while the overload below takes no filter at all.
    /// </summary>
    public IReadOnlyList<global::Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    public IReadOnlyList<global::Meziantou.Framework.Win32.Credential> EnumerateCredentials()
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
