/*
 * Routes credential deleting, writing, reading, listing and user prompting to the static
 * Meziantou.Framework.Win32.CredentialManager, so code that depends on ICredentialManager can
 * reach the Windows credential store. Each method forwards its arguments unchanged and returns the
 * library's result as is, with no shared state and no required call order.
 */
using System;
using System.Collections.Generic;

namespace TordaLor.Services;

internal sealed class WindowsCredentialManager : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string userName, string secret, string comment, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, comment, persistence);
    }

    /// <summary>
    /// Same as the overload above, but no comment argument is passed on to the library.
    /// </summary>
    public void WriteCredential(string target, string userName, string secret, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, persistence);
    }

    public Meziantou.Framework.Win32.Credential ReadCredential(string target)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// The defaults given here, a null message and CredentialSaveOption.Unselected, are what the
    /// library receives when a caller leaves them out.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string target, string message = null, Meziantou.Framework.Win32.CredentialSaveOption saveOption = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, saveOption);
    }

    /// <summary>
    /// A default parent is IntPtr.Zero, which is passed to the library unchanged.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentials(IntPtr parent = default, string target = null, string message = null, string caption = null, Meziantou.Framework.Win32.CredentialSaveOption saveOption = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(parent, target, message, caption, saveOption);
    }

    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Unlike the overload above, no filter is passed to the library.
    /// </summary>
    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
