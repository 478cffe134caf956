/*
 * Adapts the static Windows Credential Manager API from Meziantou.Framework.Win32 to the
 * instance-based ICredentialManager interface, so callers can hold and pass an object instead of
 * calling the static class. Each method forwards its arguments unchanged to the same-named static
 * method and returns that method's result as-is.
 */
using Meziantou.Framework.Win32;

namespace TordaLor.Services
{
    /// <summary>
    /// Holds no fields, so all instances behave identically.
    /// </summary>
    internal sealed class CredentialManagerWrapper : ICredentialManager
    {
        public void DeleteCredential(string applicationName)
        {
            Meziantou.Framework.Win32.CredentialManager.DeleteCredential(applicationName);
        }

        /// <summary>
        /// Overload that also stores a comment with the credential; the shorter overload below
        /// omits it.
        /// </summary>
        public void WriteCredential(string applicationName, string userName, string secret, string comment, Meziantou.Framework.Win32.CredentialPersistence persistence)
        {
            Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, comment, persistence);
        }

        public void WriteCredential(string applicationName, string userName, string secret, CredentialPersistence persistence)
        {
            Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, persistence);
        }

        /// <summary>
        /// Returns whatever the library returns, including when no credential matches.
        /// </summary>
        public Meziantou.Framework.Win32.Credential ReadCredential(string applicationName)
        {
            return Meziantou.Framework.Win32.CredentialManager.ReadCredential(applicationName);
        }

        /// <summary>
        /// C# takes optional-parameter defaults from the static type at the call site, so these
        /// defaults apply only when calling through CredentialManagerWrapper, not through
        /// ICredentialManager.
        /// </summary>
        public CredentialResult PromptForCredentialsConsole(string target, string message = null, CredentialSaveOption option = CredentialSaveOption.Unselected)
        {
            return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, option);
        }

        public CredentialResult PromptForCredentials(nint owner = 0, string captionText = null, string messageText = null, string userName = null, CredentialSaveOption option = CredentialSaveOption.Unselected)
        {
            return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, captionText, messageText, userName, option);
        }

        /// <summary>
        /// Filtered overload; the parameterless overload below lists every stored credential.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
        {
            return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
        }

        public System.Collections.Generic.IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
        {
            return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
        }
    }
}
