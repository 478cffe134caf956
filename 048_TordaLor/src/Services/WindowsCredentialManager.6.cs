/*
 * Exposes the Windows credential store through the ICredentialManager interface by forwarding
 * every call, with its arguments unchanged, to the static CredentialManager class of
 * Meziantou.Framework.Win32. No state is kept here, so calls need no particular order.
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

        public void WriteCredential(string applicationName, string userName, string password, string comment, CredentialPersistence persist)
        {
            CredentialManager.WriteCredential(applicationName, userName, password, comment, persist);
        }

        /// <summary>
        /// Same as the overload above, but no comment argument is passed on to the library.
        /// </summary>
        public void WriteCredential(string applicationName, string userName, string password, CredentialPersistence persist)
        {
            CredentialManager.WriteCredential(applicationName, userName, password, persist);
        }

        public Meziantou.Framework.Win32.Credential ReadCredential(string applicationName)
        {
            return CredentialManager.ReadCredential(applicationName);
        }

        /// <summary>
        /// Omitted optional arguments reach the library as null for message and as the enum's zero
        /// value for saveCredentials.
        /// </summary>
        public CredentialResult PromptForCredentialsConsole(string applicationName, string message = default, CredentialSaveOption saveCredentials = default)
        {
            return CredentialManager.PromptForCredentialsConsole(applicationName, message, saveCredentials);
        }

        /// <summary>
        /// parentWindow defaults to a zero handle, and the string parameters default to null.
        /// </summary>
        public CredentialResult PromptForCredentials(nint parentWindow = default, string applicationName = default, string message = default, string captionText = default, CredentialSaveOption saveCredentials = default)
        {
            return CredentialManager.PromptForCredentials(parentWindow, applicationName, message, captionText, saveCredentials);
        }

        public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
        {
            return CredentialManager.EnumerateCredentials(filter);
        }

        /// <summary>
        /// This overload passes no filter, and the library's list is returned as is.
        /// </summary>
        public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
        {
            return CredentialManager.EnumerateCredentials();
        }
    }
}
