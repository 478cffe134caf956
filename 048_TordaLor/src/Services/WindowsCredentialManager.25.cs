/*
 * Forwards each call with its arguments unchanged to the static CredentialManager of
 * Meziantou.Framework.Win32 and returns its result. Code holding an ICredentialManager thus
 * reaches the Windows credential store through an instance. No state is kept, so calls need no
 * particular order.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class WindowsCredentialManager : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string userName, string password, string comment, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, userName, password, comment, persistence);
    }

    /// <summary>
    /// Uses the library overload without a comment, rather than passing null or empty text to the
    /// five-argument version.
    /// </summary>
    public void WriteCredential(string target, string userName, string password, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, userName, password, persistence);
    }

    public Credential ReadCredential(string target)
    {
        return CredentialManager.ReadCredential(target);
    }

    public CredentialResult PromptForCredentialsConsole(string caption, string message = null, CredentialSaveOption saveOption = default)
    {
        return CredentialManager.PromptForCredentialsConsole(caption, message, saveOption);
    }

    /// <summary>
    /// The default owner handle is IntPtr.Zero. Both prompt methods default saveOption to the
    /// enum's zero value.
    /// </summary>
    public CredentialResult PromptForCredentials(IntPtr ownerWindowHandle = default, string caption = null, string message = null, string target = null, CredentialSaveOption saveOption = default)
    {
        return CredentialManager.PromptForCredentials(ownerWindowHandle, caption, message, target, saveOption);
    }

    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return CredentialManager.EnumerateCredentials(filter);
    }
    
    /// <summary>
    /// Calls the library's parameterless overload, not the filtered one with a null filter.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }
}
