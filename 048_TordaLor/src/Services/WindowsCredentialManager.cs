/*
 * Implements ICredentialManager by passing every call unchanged to the static CredentialManager of
 * the Meziantou.Framework.Win32 library. It holds no state, so each method's result, nulls and
 * exceptions are exactly those of the library call.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;
using CredentialManager2 = Meziantou.Framework.Win32.CredentialManager;

namespace TordaLor.Services;

internal sealed class WindowsCredentialManager : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        CredentialManager2.DeleteCredential(target);
    }

    public void WriteCredential(string target, string userName, string secret, string comment, CredentialPersistence persistence)
    {
        CredentialManager2.WriteCredential(target, userName, secret, comment, persistence);
    }

    /// <summary>
    /// Same as the overload above, but without a comment argument.
    /// </summary>
    public void WriteCredential(string target, string userName, string secret, CredentialPersistence persistence)
    {
        CredentialManager2.WriteCredential(target, userName, secret, persistence);
    }

    /// <summary>
    /// A nullable result is returned as given, so callers must handle null.
    /// </summary>
    public Credential? ReadCredential(string target)
    {
        return CredentialManager2.ReadCredential(target);
    }
        
    public CredentialResult? PromptForCredentialsConsole(string targetName, string? messageText = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager2.PromptForCredentialsConsole(targetName, messageText, saveOption);
    }

    /// <summary>
    /// The default handle, new nint(), is zero, so no owner window is passed unless the caller
    /// supplies one.
    /// </summary>
    public CredentialResult? PromptForCredentials(
        nint ownerWindowHandle = new nint(),
        string? captionText = null,
        string? messageText = null,
        string? userName = null,
        CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager2.PromptForCredentials(ownerWindowHandle, captionText, messageText, userName, saveOption);
    }

    /// <summary>
    /// The filter string is passed through without checks.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string filterTarget)
    {
        return CredentialManager2.EnumerateCredentials(filterTarget);
    }

    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager2.EnumerateCredentials();
    }
}
