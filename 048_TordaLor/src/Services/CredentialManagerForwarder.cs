/*
 * Implements ICredentialManager by passing each call unchanged to the static CredentialManager
 * class of Meziantou.Framework.Win32, so code that holds the interface reaches the Windows
 * credential store through that library. Every method returns the library's result as is and adds
 * no state, checks or error handling.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManagerForwarder : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        // The global:: qualified name binds every call to the library's static class, even if a
        // TordaLor namespace declares its own CredentialManager.
        global::Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string applicationName, string userName, string password, string comment, CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, password, comment, persistence);
    }

    /// <summary>
    /// Same as the overload above but without a comment argument.
    /// </summary>
    public void WriteCredential(string applicationName, string userName, string password, CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, password, persistence);
    }

    /// <summary>
    /// Passes back whatever the library returns, null included, without checking it.
    /// </summary>
    public Credential? ReadCredential(string applicationName)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.ReadCredential(applicationName);
    }

    /// <summary>
    /// C# takes default argument values from the type the caller uses, so a call made through
    /// ICredentialManager uses the interface's defaults, not these.
    /// </summary>
    public CredentialResult? PromptForCredentialsConsole(
        string target,
        string? message = null,
        CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, saveCredential);
    }

    public CredentialResult? PromptForCredentials(
        nint ownerWindowHandle = default,
        string? target = null,
        string? message = null,
        string? caption = null,
        CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(
            ownerWindowHandle,
            target,
            message,
            caption,
            saveCredential);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Unlike the overload above, takes no filter.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
