/*
 * Adapts the static CredentialManager class from Meziantou.Framework.Win32 to the
 * ICredentialManager interface, so code holding that interface reaches the Windows credential
 * store through an instance. Each method forwards its arguments unchanged and returns the
 * library's result as is, and the class keeps no state.
 */
using Meziantou.Framework.Win32;
using System;
using System.Collections.Generic;

namespace TordaLor.Services
{
    internal sealed class WindowsCredentialManager : ICredentialManager
    {
        /// <summary>
        /// Nothing to initialise, because every instance acts on the same Windows credential store.
        /// </summary>
        public WindowsCredentialManager()
        {
        }

        public void DeleteCredential(String target)
        {
            CredentialManager.DeleteCredential(target);
        }

        public void WriteCredential(String target, String username, String password, String comment, CredentialPersistence persistence)
        {
            CredentialManager.WriteCredential(target, username, password, comment, persistence);
        }

        public void WriteCredential(String target, String username, String password, CredentialPersistence persistence)
        {
            CredentialManager.WriteCredential(target, username, password, persistence);
        }

        /// <summary>
        /// The nullable return type means callers must handle getting no credential back for the
        /// target.
        /// </summary>
        public Credential? ReadCredential(String target)
        {
            return CredentialManager.ReadCredential(target);
        }

        public CredentialResult? PromptForCredentialsConsole(String target, String message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
        {
            return CredentialManager.PromptForCredentialsConsole(target, message, saveOption);
        }

        /// <summary>
        /// A parent of zero passes a null window handle, so the dialog has no owner window.
        /// </summary>
        public CredentialResult? PromptForCredentials(IntPtr parent = 0, String message = null, String target = null, String caption = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
        {
            return CredentialManager.PromptForCredentials(parent, message, target, caption, saveOption);
        }

        public IReadOnlyList<Credential> EnumerateCredentials(String filter)
        {
            return CredentialManager.EnumerateCredentials(filter);
        }

        public IReadOnlyList<Credential> EnumerateCredentials()
        {
            return CredentialManager.EnumerateCredentials();
        }
    }
}
