/*
 * Exposes the Windows Credential Manager operations of the Meziantou.Framework.Win32 static
 * CredentialManager class through the ICredentialManager interface, so code can hold an instance
 * instead of calling the static API. Each member passes its arguments unchanged to the static
 * method of the same name and returns that method's result as is. The adapter keeps no state, so
 * its calls need no particular order.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;
#pragma warning disable CA2255

internal sealed class CredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential(string target) =>
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    
    /// <summary>
    /// This overload takes a nullable comment, while the next overload leaves the comment out of
    /// the library call entirely.
    /// </summary>
    public void WriteCredential(string target, string username, string password, string? comment, CredentialPersistence persistence) => 
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, comment, persistence);
    
    public void WriteCredential(string target, string username, string password, CredentialPersistence persistence) => 
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, persistence);
    
    public Credential ReadCredential(string target) => 
        Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);

    public CredentialResult PromptForCredentialsConsole(string target, string? message = null,
        CredentialSaveOption saveCredential = default) => 
        Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, saveCredential);
    
    /// <summary>
    /// Parameters left at their defaults are still passed through, so the library receives exactly
    /// what a direct call would.
    /// </summary>
    public CredentialResult PromptForCredentials(nint ownerWindow = default, string? target = null,
        string? message = null, string? userName = null,
        CredentialSaveOption saveCredential = default) => 
        Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(ownerWindow, target, message, userName, saveCredential);
    
    /// <summary>
    /// This overload passes filterPrefix to the library, while the parameterless overload below
    /// passes no filter.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string filterPrefix) => 
        Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filterPrefix);
    
    public IReadOnlyList<Credential> EnumerateCredentials() => 
        Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
}
