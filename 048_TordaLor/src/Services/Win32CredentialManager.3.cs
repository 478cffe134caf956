/*
 * Implements ICredentialManager by forwarding every call unchanged to the static CredentialManager
 * of Meziantou.Framework.Win32, which reads and writes the Windows Credential Manager. The class
 * has no fields and keeps no state, so calls need no particular order and any instance behaves
 * like any other. Each method passes its arguments straight through and returns the library's
 * result as is, letting code that depends on the interface use the static library through an
 * instance.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;
using DotNetCredentialManager = Meziantou.Framework.Win32.CredentialManager;

namespace TordaLor.Services;

/// <summary>
/// Проксирующий вызовы менеджера учетных данных Windows Credential Manager
/// </summary>
internal sealed class Win32CredentialManager : ICredentialManager
{
    /// <inheritdoc cref="DotNetCredentialManager.DeleteCredential(string)" />
    public void DeleteCredential(string applicationName)
    {
        // Removes the stored entry whose target is applicationName, with no checks added here.
        DotNetCredentialManager.DeleteCredential(applicationName);
    }

    /// <inheritdoc cref="DotNetCredentialManager.WriteCredential(string,string,string,string,CredentialPersistence)" />
    public void WriteCredential(string applicationName, string userName, string targetAlias, string secret, CredentialPersistence persistence)
    {
        // This overload also passes targetAlias; all five values reach the library unchanged.
        DotNetCredentialManager.WriteCredential(applicationName, userName, targetAlias, secret, persistence);
    }

    /// <inheritdoc cref="DotNetCredentialManager.WriteCredential(string,string,string,CredentialPersistence)" />
    public void WriteCredential(string applicationName, string userName, string secret, CredentialPersistence persistence)
    {
        // Same write without an alias, and persistence sets how long Windows keeps the entry.
        DotNetCredentialManager.WriteCredential(applicationName, userName, secret, persistence);
    }

    /// <inheritdoc cref="DotNetCredentialManager.ReadCredential(string)" />
    public Credential ReadCredential(string applicationName)
    {
        // Nothing is cached here, so each call goes to the library.
        return DotNetCredentialManager.ReadCredential(applicationName);
    }

    /// <inheritdoc cref="DotNetCredentialManager.PromptForCredentialsConsole(string,string,CredentialSaveOption)"/>
    public CredentialResult? PromptForCredentialsConsole(string targetName, string message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        // The result is nullable and passed through as is, so callers must handle null.
        return DotNetCredentialManager.PromptForCredentialsConsole(targetName, message, saveOption);
    }

    /// <inheritdoc cref="DotNetCredentialManager.PromptForCredentials(nint,string,string,string,CredentialSaveOption)" />
    public CredentialResult? PromptForCredentials(nint parentWindow = default, string targetName = null, string message = null, string userName = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
    {
        // The default parentWindow is zero and is forwarded as is.
        return DotNetCredentialManager.PromptForCredentials(parentWindow, targetName, message, userName, saveCredential);
    }

    /// <inheritdoc cref="DotNetCredentialManager.EnumerateCredentials(string)" />
    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        // The filter string is forwarded untouched, and the library's list is returned as the
        // read-only list.
        return DotNetCredentialManager.EnumerateCredentials(filter);
    }

    /// <inheritdoc cref="DotNetCredentialManager.EnumerateCredentials()" />
    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        // This unfiltered overload uses the library's parameterless enumeration.
        return DotNetCredentialManager.EnumerateCredentials();
    }
}
