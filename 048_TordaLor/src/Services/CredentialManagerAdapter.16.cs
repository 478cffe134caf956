/*
 * Exposes the Windows Credential Manager wrapper from Meziantou.Framework.Win32 through the
 * ICredentialManager interface. Every method passes its arguments straight to the matching static
 * CredentialManager method and returns its result unchanged, with no shared state and no required
 * call order.
 */
using Meziantou.Framework.Win32;
using System.Collections.Generic;

namespace TordaLor.Services
{
    /// <summary>
    /// Holds no fields, so one instance can serve any number of callers.
    /// </summary>
    internal sealed class CredentialManagerAdapter : ICredentialManager
    {
        public void DeleteCredential(string target)
        {
            CredentialManager.DeleteCredential(target);
        }

        public void WriteCredential(string target, string username, string password, string comment, CredentialPersistence persistence)
        {
            CredentialManager.WriteCredential(target, username, password, comment, persistence);
        }

        /// <summary>
        /// Overload without a comment argument, forwarded to the library overload that also takes
        /// none.
        /// </summary>
        public void WriteCredential(string target, string username, string password, CredentialPersistence persistence)
        {
            CredentialManager.WriteCredential(target, username, password, persistence);
        }


        public Credential ReadCredential(string target)
        {
            return CredentialManager.ReadCredential(target);
        }

        /// <summary>
        /// These default values apply only when called through this class type; calls through an
        /// interface reference use the defaults declared there.
        /// </summary>
        public CredentialResult PromptForCredentialsConsole(string target, string caption = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
        {
            return CredentialManager.PromptForCredentialsConsole(target, caption, saveCredential);
        }

        public CredentialResult PromptForCredentials(nint parent = 0, string message = null, string caption = null, string userName = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
        {
            return CredentialManager.PromptForCredentials(parent, message, caption, userName, saveCredential);
        }

        public IReadOnlyList<Credential> EnumerateCredentials(string filter)
        {
            return CredentialManager.EnumerateCredentials(filter);
        }

        /// <summary>
        /// Unfiltered overload; the filter overload above narrows the list by the given string.
        /// </summary>
        public IReadOnlyList<Credential> EnumerateCredentials()
        {
            return CredentialManager.EnumerateCredentials();
        }
    }
}
