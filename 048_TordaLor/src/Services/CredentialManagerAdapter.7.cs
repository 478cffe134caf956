/*
 * Exposes the Windows credential store through the ICredentialManager interface by forwarding
 * every call unchanged to the static Meziantou.Framework.Win32 CredentialManager. The adapter
 * keeps no state, so calls need no particular order and any instance behaves the same.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;
using CSCredentialManager = Meziantou.Framework.Win32.CredentialManager;

namespace TordaLor.Services
{
    /// <summary>
    /// Callers that depend on ICredentialManager can receive another implementation in place of
    /// this pass-through to the static API.
    /// </summary>
    internal sealed class CredentialManagerAdapter : ICredentialManager
    {
        public void DeleteCredential(string applicationName)
        {
            CSCredentialManager.DeleteCredential(applicationName);
        }

        public void WriteCredential(
            string applicationName,
            string userName,
            string secret,
            string description,
            CredentialPersistence credentialPersistence)
        {
            CSCredentialManager.WriteCredential(applicationName, userName, secret, description, credentialPersistence);
        }

        /// <summary>
        /// Same as the overload above but without a description argument.
        /// </summary>
        public void WriteCredential(string applicationName, string userName, string secret, CredentialPersistence credentialPersistence)
        {
            CSCredentialManager.WriteCredential(applicationName, userName, secret, credentialPersistence);
        }

        public Credential ReadCredential(string applicationName)
        {
            return CSCredentialManager.ReadCredential(applicationName);
        }

        /// <summary>
        /// The default arguments are passed on as given, so a null caption and Unselected reach the
        /// library call.
        /// </summary>
        public CredentialResult PromptForCredentialsConsole(string target, string captionText = null, CredentialSaveOption option = CredentialSaveOption.Unselected)
        {
            return CSCredentialManager.PromptForCredentialsConsole(target, captionText, option);
        }

        /// <summary>
        /// Every optional argument, including the zero owner handle, is forwarded as received.
        /// </summary>
        public CredentialResult PromptForCredentials(
            nint hwndOwner = 0,
            string target = null,
            string messageText = null,
            string caption = null,
            CredentialSaveOption option = CredentialSaveOption.Unselected)
        {
            return CSCredentialManager.PromptForCredentials(hwndOwner, target, messageText, caption, option);
        }

        /// <summary>
        /// Results come straight from the library, filtered by the given pattern.
        /// </summary>
        public IReadOnlyList<Credential> EnumerateCredentials(string filter)
        {
            return CSCredentialManager.EnumerateCredentials(filter);
        }

        /// <summary>
        /// Lists stored credentials without a filter.
        /// </summary>
        public IReadOnlyList<Credential> EnumerateCredentials()
        {
            return CSCredentialManager.EnumerateCredentials();
        }
    }
}
