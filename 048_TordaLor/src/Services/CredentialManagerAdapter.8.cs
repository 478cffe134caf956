/*
 * Exposes the static Windows credential store calls of the Meziantou library through
 * ICredentialManager, so callers can hold an instance instead of the static class. Each member
 * forwards its arguments unchanged and returns the library's result; no state is kept, so calls
 * may come in any order.
 */
using System;
using System.Collections.Generic;

namespace TordaLor.Services
{
    internal sealed class CredentialManagerAdapter : ICredentialManager
    {
        public void DeleteCredential(string target) => Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);

        public void WriteCredential(string target, string username, string password, string comment, Meziantou.Framework.Win32.CredentialPersistence persistence)
        {
            Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, comment, persistence);
        }

        /// <summary>
        /// This overload reaches the library's own four-argument overload instead of passing a null
        /// or empty comment.
        /// </summary>
        public void WriteCredential(string target, string username, string password, Meziantou.Framework.Win32.CredentialPersistence persistence)
        {
            Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, persistence);
        }

        public Meziantou.Framework.Win32.Credential ReadCredential(string target) => Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);

        /// <summary>
        /// Defaults declared here apply only when calling through this class's type; calls made
        /// through ICredentialManager use the interface's defaults, since C# binds optional values
        /// at the call site.
        /// </summary>
        public Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string target, string messageText = null, Meziantou.Framework.Win32.CredentialSaveOption saveCredential = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
            => Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, messageText, saveCredential);

        public Meziantou.Framework.Win32.CredentialResult PromptForCredentials(IntPtr ownerWindowHandle = default, string target = null, string userName = null, string messageText = null, Meziantou.Framework.Win32.CredentialSaveOption saveCredential = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
            => Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(ownerWindowHandle, target, userName, messageText, saveCredential);

        public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter) => Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);

        /// <summary>
        /// Calls the library's parameterless overload rather than passing a null filter.
        /// </summary>
        public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials() => Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
