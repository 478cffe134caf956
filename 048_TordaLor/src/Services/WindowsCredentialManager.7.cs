/*
 * Adapts the static Windows credential-store API from Meziantou.Framework.Win32 to the
 * ICredentialManager interface, so callers hold an instance instead of calling static methods.
 * Each method passes its arguments unchanged to the static method of the same name and returns
 * that method's result as is. The class keeps no state of its own, so its calls need no particular
 * order.
 */
using Meziantou.Framework.Win32;
using System;
using System.Collections.Generic;

namespace TordaLor.Services;

internal sealed class WindowsCredentialManager : TordaLor.Services.ICredentialManager
{
    public void DeleteCredential(string? target)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string? target, string? userName, string? secret, string? comment, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, comment, persistence);
    }

    /// <summary>
    /// Same as the overload above but without a comment argument, so it forwards to the library's
    /// four-argument overload.
    /// </summary>
    public void WriteCredential(string? target, string? userName, string? secret, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, persistence);
    }

    public Meziantou.Framework.Win32.Credential? ReadCredential(string? target)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    public Meziantou.Framework.Win32.CredentialResult? PromptForCredentialsConsole(string caption, string? message = null, Meziantou.Framework.Win32.CredentialSaveOption saveCredential = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(caption, message, saveCredential);
    }

    /// <summary>
    /// A default parent is IntPtr.Zero; these declared defaults apply only when the call is made
    /// through this class, since C# takes optional values from the receiver's static type.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult? PromptForCredentials(IntPtr parent = default, string? message = null, string? username = null, string? caption = null, Meziantou.Framework.Win32.CredentialSaveOption saveOption = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(parent, message, username, caption, saveOption);
    }

    public IReadOnlyList<Meziantou.Framework.Win32.Credential?> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Unlike the overload above, passes no filter and forwards to the library's unfiltered
    /// enumeration.
    /// </summary>
    public IReadOnlyList<Meziantou.Framework.Win32.Credential?> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
