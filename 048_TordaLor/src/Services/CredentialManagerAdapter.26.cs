/*
 * Exposes the static Windows Credential Manager helpers from Meziantou.Framework.Win32 through an
 * instance that implements ICredentialManager. Each member hands its arguments unchanged to the
 * matching static CredentialManager method and returns that result. The class holds no state of
 * its own.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Principal;
using Meziantou.Framework.Win32;
using PInvoke;
using TordaLor.Interop;

namespace TordaLor.Services;

internal sealed class CredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential(string applicationName) => CredentialManager.DeleteCredential(applicationName);

    /// <summary>
    /// Passes the comment through as well; the overload below calls the library form that takes no
    /// comment.
    /// </summary>
    public void WriteCredential(string applicationName, string userName, string secret, string comment, CredentialPersistence persistence)
        => CredentialManager.WriteCredential(applicationName, userName, secret, comment, persistence);

    public void WriteCredential(string applicationName, string userName, string secret, CredentialPersistence persistence)
        => CredentialManager.WriteCredential(applicationName, userName, secret, persistence);

    public Credential ReadCredential(string applicationName) => CredentialManager.ReadCredential(applicationName);

    /// <summary>
    /// The defaults are restated here and handed on explicitly, so the library gets null and
    /// Unselected when a caller leaves them out.
    /// </summary>
    public CredentialResult PromptForCredentialsConsole(string target, string userName = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
        => CredentialManager.PromptForCredentialsConsole(target, userName, saveCredential);
    
    /// <summary>
    /// owner is a native window handle, and the default 0 is passed on unchanged as no owner
    /// window.
    /// </summary>
    public CredentialResult PromptForCredentials(nint owner = 0, string messageText = null, string captionText = null, string userName = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
        => CredentialManager.PromptForCredentials(owner, messageText, captionText, userName, saveCredential);

    public IReadOnlyList<Credential> EnumerateCredentials(string filter) => CredentialManager.EnumerateCredentials(filter);
    
    /// <summary>
    /// Calls the library's parameterless overload rather than passing null to the filtered one.
    /// </summary>
    public IReadOnlyList<Credential> EnumerateCredentials() => CredentialManager.EnumerateCredentials();
}
