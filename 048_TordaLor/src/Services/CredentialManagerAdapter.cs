/*
 * Exposes the static CredentialManager from Meziantou.Framework.Win32 through the
 * ICredentialManager interface, so callers hold an instance instead of calling static methods.
 * Each method passes its arguments on unchanged and returns the library's result. The class keeps
 * no state and adds no checks or exception handling, so anything the library throws reaches the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using Meziantou.Framework.Win32;
using Microsoft.Win32.SafeHandles;

namespace TordaLor.Services;

internal sealed class CredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential( string? applicationName)
    {
        CredentialManager.DeleteCredential(applicationName);
    }

    public void WriteCredential( string? applicationName,  string? userName,  string? secret,  string? comment, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(applicationName, userName, secret, comment, persistence);
    }

    /// <summary>
    /// This overload has no comment parameter and calls the library's matching overload.
    /// </summary>
    public void WriteCredential( string? applicationName, string? userName, string? secret, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(applicationName, userName, secret, persistence);
    }

    public Credential? ReadCredential( string? applicationName)
    {
        return CredentialManager.ReadCredential(applicationName);
    }

    /// <summary>
    /// These default values apply only when the call is made through this class, since C# takes
    /// optional-argument defaults from the declared type the call goes through.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string? target, string? userName = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(target, userName, saveCredential);
    }


    public CredentialResult PromptForCredentials(IntPtr owner= default(IntPtr),  string? messageText= null,  string? captionText= null,  string? userName= null,  CredentialSaveOption saveCredential= CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(owner, messageText, captionText, userName, saveCredential);
    }

    public IReadOnlyList<Credential> EnumerateCredentials( string? filter)
    {
        return CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Calls the library's parameterless overload instead of passing a null filter to the other
    /// overload.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }
}
