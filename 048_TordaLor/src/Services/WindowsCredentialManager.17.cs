/*
 * Wraps the static CredentialManager of Meziantou.Framework.Win32 behind the ICredentialManager
 * interface, so callers can work with an instance. Each method passes its arguments straight to
 * the library member of the same name and returns its result unchanged. The class holds no state,
 * and its calls need no particular order.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class WindowsCredentialManager : ICredentialManager
{
    /// <inheritdoc />
    public void DeleteCredential(string credentialName)
    {
        // The global:: prefix makes name lookup start at the root namespace, so a type or
        // namespace named Meziantou or CredentialManager inside TordaLor cannot be picked up
        // instead.
        global::Meziantou.Framework.Win32.CredentialManager.DeleteCredential(credentialName);
    }

    /// <inheritdoc />
    public void WriteCredential(
        string credentialName,
        string username,
        string password,
        string comment,
        CredentialPersistence persistence)
    {
        // This overload also stores the comment. The overload below omits it and otherwise
        // forwards the same arguments.
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(credentialName, username, password, comment, persistence);
    }

    /// <inheritdoc />
    public void WriteCredential(
        string credentialName,
        string username,
        string password,
        CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(credentialName, username, password, persistence);
    }

    /// <inheritdoc />
    public Credential? ReadCredential(string credentialName)
    {
        // The nullable Credential from the library is returned as is, so callers must handle null.
        return global::Meziantou.Framework.Win32.CredentialManager.ReadCredential(credentialName);
    }

    /// <inheritdoc />
    public CredentialResult? PromptForCredentialsConsole(
        string message,
        string? caption = null,
        CredentialSaveOption saveOptions = CredentialSaveOption.Unselected)
    {
        // C# takes optional-parameter defaults from the type the call is made through. A call
        // through ICredentialManager uses the interface's defaults, not the Unselected and null
        // given here.
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(message, caption, saveOptions);
    }

    /// <inheritdoc />
    public CredentialResult? PromptForCredentials(
        nint owner = default,
        string? caption = null,
        string? message = null,
        string? username = null,
        CredentialSaveOption saveOptions = CredentialSaveOption.Unselected)
    {
        // With the default owner, the handle passed on is zero.
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(
            owner,
            caption,
            message,
            username,
            saveOptions);
    }

    /// <inheritdoc />
    public IReadOnlyList<Credential> EnumerateCredentials(string? filter)
    {
        // A null filter is passed on unchanged; the parameterless overload below calls the
        // library's own no-filter form.
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    /// <inheritdoc />
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
