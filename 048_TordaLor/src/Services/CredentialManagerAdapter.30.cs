/*
 * Exposes the Windows Credential Manager functions of the Meziantou library as instance methods of
 * ICredentialManager; every method passes its arguments unchanged to the library's static
 * CredentialManager, returns its result and keeps no state.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;
using CredentialManager = Meziantou.Framework.Win32.CredentialManager;

namespace TordaLor.Services
{
    internal sealed class CredentialManagerAdapter : ICredentialManager
    {
        public void DeleteCredential(string applicationName)
        {
            CredentialManager.DeleteCredential(applicationName);
        }

        public void WriteCredential(string applicationName, string userName, string secret, string comment, CredentialPersistence persistence)
        {
            CredentialManager.WriteCredential(applicationName, userName, secret, comment, persistence);
        }

        /// <summary>
        /// Same as the overload above, but with no comment argument.
        /// </summary>
        public void WriteCredential(string applicationName, string userName, string secret, CredentialPersistence persistence)
        {
            CredentialManager.WriteCredential(applicationName, userName, secret, persistence);
        }

        public Meziantou.Framework.Win32.Credential ReadCredential(string applicationName)
        {
            return CredentialManager.ReadCredential(applicationName);
        }

        public CredentialResult PromptForCredentialsConsole(string target, string message = null,
            CredentialSaveOption option = CredentialSaveOption.Unselected)
        {
            return CredentialManager.PromptForCredentialsConsole(target, message, option);
        }

        /// <summary>
        /// Optional arguments are forwarded explicitly, so these defaults, such as zero for hwnd,
        /// apply instead of any the library declares.
        /// </summary>
        public CredentialResult PromptForCredentials(
            nint hwnd = default,
            string target = null,
            string message = null,
            string caption = null,
            CredentialSaveOption option = CredentialSaveOption.Unselected)
        {
            return CredentialManager.PromptForCredentials(hwnd, target, message, caption, option);
        }

        public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
        {
            return CredentialManager.EnumerateCredentials(filter);
        }

        /// <summary>
        /// Calls the library's parameterless overload rather than passing a null filter.
        /// </summary>
        public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
        {
            return CredentialManager.EnumerateCredentials();
        }
    }
}
