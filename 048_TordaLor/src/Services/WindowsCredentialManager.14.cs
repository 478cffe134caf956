/*
 * Exposes the Windows credential store functions of Meziantou.Framework.Win32 through the
 * ICredentialManager interface, so callers use an instance rather than the static class. Each
 * method passes its arguments unchanged to the CredentialManager method of the same name and
 * returns the result directly, with no state, caching or error handling of its own.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services
{
    internal sealed class WindowsCredentialManager : ICredentialManager
    {
        public void DeleteCredential(string target)
        {
            Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
        }

        /// <summary>
        /// Unlike the next overload, this one also stores a comment with the credential.
        /// </summary>
        public void WriteCredential(string target, string userName, string secret, string comment, CredentialPersistence persistence)
        {
            Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, comment, persistence);
        }

        public void WriteCredential(string target, string userName, string secret, CredentialPersistence persistence)
        {
            Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, persistence);
        }

        /// <summary>
        /// A null result from the library is returned as is, so callers must check it.
        /// </summary>
        public Credential? ReadCredential(string target)
        {
            return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
        }

        public CredentialResult? PromptForCredentialsConsole(string consoleTitle, string? captionText = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
        {
            return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(consoleTitle, captionText, saveCredential);
        }

        /// <summary>
        /// The defaults match the console variant: no owner window (0) and the save option left
        /// unselected.
        /// </summary>
        public CredentialResult? PromptForCredentials(nint ownerWindowHandle = 0, string? messageText = null, string? messageTitle = null, string? targetName = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
        {
            return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(ownerWindowHandle, messageText, messageTitle, targetName, saveCredential);
        }

        public IReadOnlyList<Credential> EnumerateCredentials(string filter)
        {
            return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
        }

        /// <summary>
        /// This overload lists credentials without passing a filter.
        /// </summary>
        public IReadOnlyList<Credential> EnumerateCredentials()
        {
            return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
        }
    }
}
