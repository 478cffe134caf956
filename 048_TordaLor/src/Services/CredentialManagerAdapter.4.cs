/*
 * Wraps the static Windows Credential Manager API from Meziantou.Framework.Win32 behind the
 * ICredentialManager interface, so callers work through an instance instead of static calls. The
 * class keeps no state, and every method passes its arguments through unchanged and returns the
 * library's result, so errors and missing targets behave exactly as the library handles them.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;
using CredentialPersistence = Meziantou.Framework.Win32.CredentialPersistence;
using CredentialSaveOption = Meziantou.Framework.Win32.CredentialSaveOption;

namespace TordaLor.Services;

internal sealed class CredentialManagerAdapter : ICredentialManager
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
    /// Unlike the overload above, this one takes no password or comment, and its second argument
    /// goes into the library's second parameter as given.
    /// </summary>
    public void WriteCredential(string targetName, string applicationContext, string username, CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(targetName, applicationContext, username, persistence);
    }
    
    public Meziantou.Framework.Win32.Credential ReadCredential(string target)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// The defaults are restated here, so a caller who leaves out message or saveOption passes null
    /// and Unselected on to the library.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string targetName, string? message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(targetName, message, saveOption);
    }

    /// <summary>
    /// Leaving out callerWindowHandle passes IntPtr.Zero, and the other optional values go through
    /// as null or Unselected.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentials(IntPtr callerWindowHandle = default,
        string? caption = null, string? message = null, string? userName = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(callerWindowHandle, caption, message, userName, saveOption);
    }

    /// <summary>
    /// Both enumeration overloads return the library's list as it is, with no copying or extra
    /// filtering added here.
    /// </summary>
    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string prefixFilter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(prefixFilter);
    }

    public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
