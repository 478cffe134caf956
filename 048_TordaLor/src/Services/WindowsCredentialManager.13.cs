using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

/// <summary>
/// Provides an wrapper around the native Windows Credential Manager API.
/// </summary>
internal sealed class WindowsCredentialManager : ICredentialManager
{
    #region Methods

    /// <summary>
    /// Deletes a credential from the Windows Credential Manager.
    /// </summary>
    /// <param name="target">The name of the credential to delete.</param>
    public void DeleteCredential(string target)
    {
        // Nothing here catches exceptions, so any failure from the native vault call reaches the
        // caller.
        CredentialManager.DeleteCredential(target);
    }

    /// <summary>
    /// Writes the credential to the Windows Credential Manager.
    /// </summary>
    /// <param name="target">The name of the credential.</param>
    /// <param name="userName">The name of the user.</param>
    /// <param name="secret">The password of the user.</param>
    /// <param name="comment">The comment to associate with the credential.</param>
    /// <param name="persistence">The credential persistence option.</param>
    public void WriteCredential(string target, string userName, string secret, string comment,
        CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, userName, secret, comment, persistence);
    }

    /// <summary>
    /// Writes the credential to the Windows Credential Manager.
    /// </summary>
    /// <param name="target">The name of the credential.</param>
    /// <param name="userName">The name of the user.</param>
    /// <param name="secret">The password of the user.</param>
    /// <param name="persistence">The credential persistence option.</param>
    public void WriteCredential(string target, string userName, string secret,
        CredentialPersistence persistence)
    {
        // This overload calls the library's own overload without a comment rather than passing
        // null, so the library decides how a missing comment is stored.
        CredentialManager.WriteCredential(target, userName, secret, persistence);
    }

    /// <summary>
    /// Reads a credential from the Windows Credential Manager.
    /// </summary>
    /// <param name="target">The name of the credential.</param>
    /// <returns>The credential.</returns>
    public Credential ReadCredential(string target)
    {
        // The result comes straight from the library. This class adds no lookup, caching or null
        // handling of its own.
        return CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// Prompts the user for credentials at the console.
    /// </summary>
    /// <param name="target">The name of the credential.</param>
    /// <param name="userName">The user name initially offered.</param>
    /// <param name="saveCredential">Specifies whether and how the credential may be saved.</param>
    /// <returns>The entered credentials.</returns>
    public CredentialResult PromptForCredentialsConsole(string target, string userName = null,
        CredentialSaveOption saveCredential = default)
    {
        // The null user name and default save option are forwarded as given.
        return CredentialManager.PromptForCredentialsConsole(target, userName, saveCredential);
    }

    /// <summary>
    /// Displays a Windows Security dialog box that prompts the user for credentials.
    /// </summary>
    /// <param name="owner">The handle of the owner window.</param>
    /// <param name="messageText">The message to be displayed in the dialog.</param>
    /// <param name="captionText">The caption of the dialog.</param>
    /// <param name="userName">The user name initially displayed in the dialog.</param>
    /// <param name="saveCredential">Specifies show save checkbox or not.</param>
    /// <returns>A dialog result.</returns>
    public CredentialResult PromptForCredentials(
        nint owner = default,
        string messageText = null,
        string captionText = null,
        string userName = null,
        CredentialSaveOption saveCredential = default)
    {
        // Every default (zero owner handle, null texts, default save option) is forwarded
        // unchanged, so how each is treated is left to the library.
        return CredentialManager.PromptForCredentials(owner, messageText, captionText, userName, saveCredential);
    }

    /// <summary>
    /// Both listing overloads hand back the library's list as is, with no copying or sorting here.
    /// The filter string goes to the native call unchanged.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials(string filter)
    {
        return CredentialManager.EnumerateCredentials(filter);
    }

    public IReadOnlyList<Credential> EnumerateCredentials()
    {
        return CredentialManager.EnumerateCredentials();
    }

    #endregion
}
