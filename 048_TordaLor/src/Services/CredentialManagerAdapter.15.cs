/*
 * Exposes the static Windows Credential Manager calls from Meziantou.Framework.Win32 through the
 * ICredentialManager interface, so callers can depend on an instance that can be swapped out. Each
 * member is a single call to the matching static method and returns its result unchanged. The
 * class holds no state of its own.
 */
using Meziantou.Framework.Win32;
using System.Collections.Generic;

namespace TordaLor.Services;

internal sealed class CredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential(string name) => CredentialManager.DeleteCredential(name);

    /// <summary>
    /// The caller's description is stored as the credential's comment, and the named arguments keep
    /// each value mapped to the right library parameter.
    /// </summary>
    public void WriteCredential(string applicationName, string userName, string secret, string description, CredentialPersistence credentialPersistence) 
        => CredentialManager.WriteCredential(
            applicationName: applicationName,
            userName: userName,
            secret: secret,
            comment: description,
            persistence: credentialPersistence);


    /// <summary>
    /// This overload has no description and passes its values by position.
    /// </summary>
    public void WriteCredential(string name, string username, string password, CredentialPersistence persistence)
        => CredentialManager.WriteCredential(name, username, password, persistence);

    /// <summary>
    /// The nullable return type means callers must handle a missing entry.
    /// </summary>
    public Credential? ReadCredential(string name) => CredentialManager.ReadCredential(name);

    public CredentialResult PromptForCredentialsConsole(
        string targetName,
        string? caption = null,
        CredentialSaveOption saveOption = default)
        => CredentialManager.PromptForCredentialsConsole(targetName, caption, saveOption);

    public CredentialResult PromptForCredentials(
        nint windowHandle = default,
        string? targetName = null,
        string? message = null,
        string? caption = null,
        CredentialSaveOption saveOption = default)
        => CredentialManager.PromptForCredentials(windowHandle, message, caption, null, saveOption);

    /// <summary>
    /// The filter is passed on as given, while the parameterless overload below lists credentials
    /// without one.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
        => CredentialManager.EnumerateCredentials(filter);

    public IReadOnlyList<Credential> EnumerateCredentials()
        => CredentialManager.EnumerateCredentials();
}
