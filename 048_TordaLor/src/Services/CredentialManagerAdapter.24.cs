/*
 * Forwards every credential operation unchanged to the static CredentialManager of
 * Meziantou.Framework.Win32, which works with the Windows Credential Manager store. The adapter
 * keeps no state, so calls need no order, and any results, nulls or errors come straight from the
 * library.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services
{
    /// <summary>
    /// Implements ICredentialManager as an instance, so code can hold the interface rather than
    /// call the static class.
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
        /// Same as the overload above, but it passes no comment argument.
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
        /// The defaults pass a null message and leave the save option unselected, forwarded exactly
        /// as given.
        /// </summary>
        public CredentialResult PromptForCredentialsConsole(string target, string message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
        {
            return CredentialManager.PromptForCredentialsConsole(target, message, saveOption);
        }

        public CredentialResult PromptForCredentials(nint owner = default(nint), string target = null, string captionText = null, string message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
        {
            return CredentialManager.PromptForCredentials(owner, target, captionText, message, saveOption);
        }

        public IReadOnlyList<Credential> EnumerateCredentials(string filter)
        {
            return CredentialManager.EnumerateCredentials(filter);
        }

        /// <summary>
        /// Lists credentials without passing any filter to the library.
        /// </summary>
        public IReadOnlyList<Credential> EnumerateCredentials()
        {
            return CredentialManager.EnumerateCredentials();
        }
    }
}
