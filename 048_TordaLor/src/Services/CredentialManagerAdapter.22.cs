/*
 * Wraps the static Windows Credential Manager calls of Meziantou.Framework.Win32 behind the
 * ICredentialManager instance interface. Each method forwards its arguments unchanged to the
 * library method of the same name and returns that method's result. The class holds no state of
 * its own, so its calls need no set order.
 */
namespace TordaLor.Services;

using Meziantou.Framework.Win32;
using System.Collections.Concurrent;
using TordaLor;
using System.Collections.Generic;

/// <summary>
/// Has no fields and an empty constructor, so any one instance behaves the same as another.
/// </summary>
internal sealed class CredentialManagerAdapter : ICredentialManager {
    public CredentialManagerAdapter() {
    }

    public void DeleteCredential(string target) {
        // The global:: prefix binds to the library type even if a TordaLor namespace declares its
        // own CredentialManager.
        global::Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }
    
    /// <summary>
    /// This overload also stores a comment with the credential, while the overload below passes
    /// only target, username, password and persistence.
    /// </summary>
    public void WriteCredential(string target, string username, string password, string comment, global::Meziantou.Framework.Win32.CredentialPersistence persistence) {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, comment, persistence);
    }
    
    public void WriteCredential(string target, string username, string password, global::Meziantou.Framework.Win32.CredentialPersistence persistence) {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, persistence);
    }
    
    public Meziantou.Framework.Win32.Credential ReadCredential(string target) {
        return global::Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }
    
    /// <summary>
    /// A console prompt whose username defaults to null and save option to Unselected, with both
    /// defaults passed on exactly as given.
    /// </summary>
    public global::Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string target, string username = null, global::Meziantou.Framework.Win32.CredentialSaveOption saveOption = global::Meziantou.Framework.Win32.CredentialSaveOption.Unselected) {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, username, saveOption);
    }
    
    /// <summary>
    /// An owner handle of 0 names no parent window, and all five arguments, defaults included,
    /// reach the library in the same order.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentials(nint ownerWindowHandle = 0, string targetName = null, string message = null, string username = null, Meziantou.Framework.Win32.CredentialSaveOption saveOption = Meziantou.Framework.Win32.CredentialSaveOption.Unselected) {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(ownerWindowHandle, targetName, message, username, saveOption);
    }
    
    /// <summary>
    /// The filter string goes to the library untouched, while the parameterless overload below
    /// calls the library's unfiltered listing.
    /// </summary>
    public IReadOnlyList<global::Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter) {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }
    
    public IReadOnlyList<global::Meziantou.Framework.Win32.Credential> EnumerateCredentials() {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
