/*
 * Adapts the static Windows credential API of Meziantou.Framework.Win32 to the ICredentialManager
 * interface, so callers depend on a replaceable instance rather than a static class. Every method
 * forwards its arguments unchanged to the same-named CredentialManager method and returns its
 * result, with no checks, caching or state of its own. Missing targets, null arguments and
 * cancelled prompts therefore behave exactly as the library defines.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;
using Credential = Meziantou.Framework.Win32.Credential;

namespace TordaLor.Services
{
    internal sealed class WindowsCredentialManager : ICredentialManager
    {
        public void DeleteCredential(string target)
        {
            CredentialManager.DeleteCredential(target);
        }

        public void WriteCredential(string target, string userName, string password, string comment, CredentialPersistence persistence)
        {
            CredentialManager.WriteCredential(target, userName, password, comment, persistence);
        }

        /// <summary>
        /// Overload without a comment; it forwards to the library's matching four-argument call.
        /// </summary>
        public void WriteCredential(string target, string userName, string password, CredentialPersistence persistence)
        {
            CredentialManager.WriteCredential(target, userName, password, persistence);
        }

        public Credential ReadCredential(string target)
        {
            return CredentialManager.ReadCredential(target);
        }

        public CredentialResult PromptForCredentialsConsole(string captionText, string messageText = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
        {
            return CredentialManager.PromptForCredentialsConsole(captionText, messageText, saveCredential);
        }

        /// <summary>
        /// The handle defaults to zero and, like the optional texts, passes straight through.
        /// </summary>
        public CredentialResult PromptForCredentials(System.IntPtr target = default, string captionText = null, string messageText = null, string userName = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
        {
            return CredentialManager.PromptForCredentials(target, captionText, messageText, userName, saveCredential);
        }

        public IReadOnlyList<Credential> EnumerateCredentials(string filter)
        {
            return CredentialManager.EnumerateCredentials(filter);
        }

        /// <summary>
        /// The unfiltered overload calls the library's parameterless version instead of supplying a
        /// filter.
        /// </summary>
        public IReadOnlyList<Credential> EnumerateCredentials()
        {
            return CredentialManager.EnumerateCredentials();
        }
    }
}
