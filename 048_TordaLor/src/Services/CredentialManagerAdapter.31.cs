/*
 * Exposes the Windows credential store API of Meziantou.Framework.Win32 through the
 * ICredentialManager interface, so callers depend on a replaceable instance rather than a static
 * class. Each method hands its arguments straight to the matching static CredentialManager method.
 * Nothing is checked, cached or converted here, so return values and exceptions reach the caller
 * unchanged.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

/// <summary>
/// Holds no fields, so one instance can serve any number of callers, and its calls need no
/// particular order.
/// </summary>
sealed class CredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string username, string password, string comment, CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, comment, persistence);
    }

    /// <summary>
    /// Same as the overload above but passes no comment.
    /// </summary>
    public void WriteCredential(string target, string username, string password, CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, persistence);
    }

    public Meziantou.Framework.Win32.Credential ReadCredential(string target)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// Optional defaults are passed on as given, so the library sees the same values a direct call
    /// would.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string target, string? saveCredentialsOptionText = null, CredentialSaveOption saveCredentialsOption = default)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, saveCredentialsOptionText, saveCredentialsOption);
    }

    public CredentialResult PromptForCredentials(IntPtr ownerWindowHandle = default, string? target = null, string? caption = null, string? message = null, CredentialSaveOption saveCredentialsOption = default)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(ownerWindowHandle, target, caption, message, saveCredentialsOption);
    }

    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Calls the library overload that takes no filter.
    /// </summary>
    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
