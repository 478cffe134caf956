/*
 * Exposes the Windows credential store through the ICredentialManager interface by forwarding each
 * call to the static CredentialManager of Meziantou.Framework.Win32. Every member passes its
 * arguments through unchanged and returns the library's result, and the class keeps no state, so
 * separate instances behave the same.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class WindowsCredentialManager : ICredentialManager
{
    public WindowsCredentialManager()
    {
    }
    public void DeleteCredential(string? applicationName) => CredentialManager.DeleteCredential(applicationName);
    /// <summary>
    /// Two overloads, with and without a comment, each map to the matching library overload rather
    /// than one calling the other.
    /// </summary>
    public void WriteCredential(string? applicationName, string? userName, string? secret, string? comment, CredentialPersistence persistence) => CredentialManager.WriteCredential(applicationName, userName, secret, comment, persistence);
    public void WriteCredential(string? applicationName, string? userName, string? secret, CredentialPersistence persistence) => CredentialManager.WriteCredential(applicationName, userName, secret, persistence);
    public Credential? ReadCredential(string? applicationName) => CredentialManager.ReadCredential(applicationName);
    public CredentialResult? PromptForCredentialsConsole(string? target, string? userName = null, CredentialSaveOption saveCredential = default) => CredentialManager.PromptForCredentialsConsole(target, userName, saveCredential);
    /// <summary>
    /// The owner handle defaults to zero and every text argument defaults to null, all passed to
    /// the library as they are.
    /// </summary>
    public CredentialResult? PromptForCredentials(nint owner = default, string? messageText = null, string? captionText = null, string? userName = null, CredentialSaveOption saveCredential = default) => CredentialManager.PromptForCredentials(owner, messageText, captionText, userName, saveCredential);
    /// <summary>
    /// The filter goes to the library unchanged; the overload below takes no filter.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string? filter) => CredentialManager.EnumerateCredentials(filter);
    public IReadOnlyList<Credential> EnumerateCredentials() => CredentialManager.EnumerateCredentials();
}
