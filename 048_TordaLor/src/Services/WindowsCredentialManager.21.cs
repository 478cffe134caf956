/*
 * Exposes the Windows Credential Manager through ICredentialManager by forwarding every member,
 * with its arguments unchanged, to the same-named static method of the library's CredentialManager
 * class and returning its result. The class keeps no state, so calls need no particular order.
 */
using System;
using Meziantou.Framework.Win32;
using System.Collections.Generic;

namespace TordaLor.Services;

internal sealed class WindowsCredentialManager : ICredentialManager
{
    public void DeleteCredential(string target) => CredentialManager.DeleteCredential(target);

    public void WriteCredential(string target, string username, string password, string comment, CredentialPersistence persistence) => CredentialManager.WriteCredential(target, username, password, comment, persistence);

    public void WriteCredential(string target, string username, string password, CredentialPersistence persistence) => CredentialManager.WriteCredential(target, username, password, persistence);

    public Credential ReadCredential(string target) => CredentialManager.ReadCredential(target);

    public CredentialResult PromptForCredentialsConsole(string target, string? comment = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected) => CredentialManager.PromptForCredentialsConsole(target, comment, saveCredential);

    /// <summary>
    /// Defaults pass straight through: with no arguments, the prompt gets a zero parent window
    /// handle and a null target, message and caption.
    /// </summary>
    public CredentialResult PromptForCredentials(IntPtr parentWindow = default, string? target = null, string? errorMessage = null, string? caption = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected) => CredentialManager.PromptForCredentials(parentWindow, target, errorMessage, caption, saveCredential);

    /// <summary>
    /// A null filter is handed on as null; it is not routed to the parameterless overload.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string? filter) => CredentialManager.EnumerateCredentials(filter);

    public IReadOnlyList<Credential> EnumerateCredentials() => CredentialManager.EnumerateCredentials();
}
