/*
 * Adapts the static CredentialManager of Meziantou.Framework.Win32, which works with the Windows
 * credential store, to the ICredentialManager interface so callers can hold an instance instead of
 * calling the static class. Each method passes its arguments unchanged to the static method of the
 * same name and returns its result, adding no state, checks or error handling.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services
{
    internal sealed class WindowsCredentialManager : ICredentialManager
    {
        public void DeleteCredential(string applicationName)
        {
            CredentialManager.DeleteCredential(applicationName);
        }

        /// <summary>
        /// This overload also stores a comment with the secret; the overload below writes the same
        /// entry without one.
        /// </summary>
        public void WriteCredential(string applicationName, string userName, string secret, string comment,
            CredentialPersistence persistence)
        {
            CredentialManager.WriteCredential(applicationName, userName, secret, comment, persistence);
        }

        public void WriteCredential(string applicationName, string userName, string password, CredentialPersistence persistence)
        {
            CredentialManager.WriteCredential(applicationName, userName, password, persistence);
        }

        public Credential ReadCredential(string applicationName)
        {
            return CredentialManager.ReadCredential(applicationName);
        }

        public CredentialResult PromptForCredentialsConsole(string applicationName, string userName = null,
            CredentialSaveOption options = CredentialSaveOption.Unselected)
        {
            return CredentialManager.PromptForCredentialsConsole(applicationName, userName, options);
        }

        /// <summary>
        /// The owner handle and optional texts, including the zero default, are forwarded exactly
        /// as received.
        /// </summary>
        public CredentialResult PromptForCredentials(nint owner = default, string title = null,
            string message = null, string userName = null, CredentialSaveOption options = CredentialSaveOption.Unselected)
        {
            return CredentialManager.PromptForCredentials(owner, title, message, userName, options);
        }

        /// <summary>
        /// The filter is handed over unchanged; the parameterless overload below lists entries
        /// without any filter.
        /// </summary>
        public IReadOnlyList<Credential> EnumerateCredentials(string nameFilter)
        {
            return CredentialManager.EnumerateCredentials(nameFilter);
        }

        public IReadOnlyList<Credential> EnumerateCredentials()
        {
            return CredentialManager.EnumerateCredentials();
        }
    }
}
