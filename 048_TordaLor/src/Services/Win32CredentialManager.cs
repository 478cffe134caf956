/*
 * Wraps the Meziantou.Framework.Win32 static CredentialManager in an instance that implements
 * ICredentialManager. Each member forwards its arguments unchanged to the static method of the
 * same name and returns that method's result. The class holds no fields, so its methods share no
 * state and can be called in any order.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class Win32CredentialManager : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    /// <summary>
    /// This overload passes a comment along with the credential; the overload below is the same
    /// call without one.
    /// </summary>
    public void WriteCredential(
        string target,
        string userName,
        string secret,
        string comment,
        Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, comment, persistence);
    }

    public void WriteCredential(
        string target,
        string userName,
        string secret,
        Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, persistence);
    }

    public Meziantou.Framework.Win32.Credential ReadCredential(string target)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// The defaults here, a null message and Unselected, are passed straight through, so callers
    /// that omit them get these same values.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(
        string target,
        string message = null,
        CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, saveCredential);
    }

    /// <summary>
    /// The window handle defaults to 0, and that value is forwarded like any other.
    /// </summary>
    public CredentialResult PromptForCredentials(
        nint ownerWindowHandle = 0,
        string title = null,
        string message = null,
        string targetName = null,
        CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(ownerWindowHandle, title, message, targetName, saveCredential);
    }

    /// <summary>
    /// The filter goes to the library as given; the overload below takes no filter.
    /// </summary>
    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
