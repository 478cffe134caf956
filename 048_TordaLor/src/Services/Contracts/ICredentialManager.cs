using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

/// <summary>
/// The Windows credential store: read, write, delete and list saved credentials and prompt the user
/// for new ones.
/// </summary>
public interface ICredentialManager
{
    void DeleteCredential(string target);

    void WriteCredential(string target, string userName, string secret, string comment, CredentialPersistence persistence);

    void WriteCredential(string target, string userName, string secret, CredentialPersistence persistence);

    Credential ReadCredential(string target);

    CredentialResult PromptForCredentialsConsole(string target, string userName = default, CredentialSaveOption saveCredential = default);

    CredentialResult PromptForCredentials(IntPtr owner = default, string captionText = default, string userName = default, string messageText = default, CredentialSaveOption saveCredential = default);

    IReadOnlyList<Credential> EnumerateCredentials(string filter);

    IReadOnlyList<Credential> EnumerateCredentials();
}
