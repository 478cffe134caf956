/*
 * Forwards every ICredentialManager call unchanged to the static
 * Meziantou.Framework.Win32.CredentialManager, so code can reach the Windows credential store
 * through an instance rather than a static class. The class holds no state, and each method
 * returns the library's result as is.
 */
using Meziantou.Framework.Win32;
using TordaLor.Scaffolding;
using System.Collections.Generic;

namespace TordaLor.Services;

internal sealed class CredentialManagerPassThrough : ICredentialManager
{
    public void DeleteCredential(string applicationName) => Meziantou.Framework.Win32.CredentialManager.DeleteCredential(applicationName);
    /// <summary>
    /// This overload passes a comment along with the secret; the next one omits it and calls the
    /// library's matching overload.
    /// </summary>
    public void WriteCredential(string applicationName, string userName, string secret, string comment, CredentialPersistence persistence) => Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, comment, persistence);
    public void WriteCredential(string applicationName, string userName, string secret, CredentialPersistence persistence) => Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, persistence);
    public Credential ReadCredential(string applicationName) => Meziantou.Framework.Win32.CredentialManager.ReadCredential(applicationName);
    /// <summary>
    /// Omitted arguments are forwarded as given, so they reach the library as null or the enum's
    /// default value.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string target, string userName = null, CredentialSaveOption saveCredential = default) => Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, userName, saveCredential);
    public CredentialResult PromptForCredentials(nint owner = default, string messageText = null, string captionText = null, string userName = null, CredentialSaveOption saveCredential = default) => Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, messageText, captionText, userName, saveCredential);
    /// <summary>
    /// Filtered form; the overload below calls the library with no filter argument.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string filter) => Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    public IReadOnlyList<Credential> EnumerateCredentials() => Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    
};
