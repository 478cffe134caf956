/*
 * Exposes the static Windows Credential Manager API from Meziantou.Framework.Win32 through the
 * ICredentialManager interface, passing every argument and result through unchanged. The class
 * holds no state, so instances are interchangeable and no call order is required.
 */
using Meziantou.Framework.Win32;
using System;
using System.Collections.Generic;

namespace TordaLor.Services
{
    internal sealed class CredentialManagerForwarder : ICredentialManager
    {
        public CredentialManagerForwarder()
        {
        }

        public void DeleteCredential(string applicationName)
        {
            CredentialManager.DeleteCredential(applicationName);
        }

        /// <summary>
        /// Overload that stores a comment alongside the secret; the other overload omits it.
        /// </summary>
        public void WriteCredential(string applicationName, string userName, string secret, string? comment, CredentialPersistence persistence)
        {
            Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, comment, persistence);
        }

        public void WriteCredential(string applicationName, string userName, string secret, CredentialPersistence persistence)
        {
            Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, persistence);
        }

        /// <summary>
        /// A null result from the library reaches the caller as is.
        /// </summary>
        public Credential? ReadCredential(string applicationName)
            => CredentialManager.ReadCredential(applicationName);

        /// <summary>
        /// These defaults apply only when calling through this class type; calls through
        /// ICredentialManager use the interface's declared defaults, since C# binds optional values
        /// at compile time.
        /// </summary>
        public CredentialResult? PromptForCredentialsConsole(string target, string? userName = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
        {
            return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, userName, saveCredential);
        }

        /// <summary>
        /// The owner window handle defaults to zero.
        /// </summary>
        public CredentialResult? PromptForCredentials(nint owner = default, string? messageText = null, string? captionText = null, string? userName = null, CredentialSaveOption saveCredential = default)
        {
            return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, messageText, captionText, userName, saveCredential);
        }

        /// <summary>
        /// The filter narrows the listed credentials; the parameterless overload below lists all of
        /// them.
        /// </summary>
        public IReadOnlyList<Credential> EnumerateCredentials(string filter)
            => Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);

        public IReadOnlyList<Credential> EnumerateCredentials()
            => Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
