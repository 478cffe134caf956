/*
 * Exposes the Windows Credential Manager through ICredentialManager by forwarding each call, with
 * its arguments unchanged, to the static CredentialManager class of Meziantou.Framework.Win32. It
 * keeps no state, so calls need no particular order.
 */
using Meziantou.Framework.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security;

namespace TordaLor.Services
{
    internal sealed class WindowsCredentialManager : ICredentialManager
    {
        /// <summary>
        /// Needs no setup because every member delegates to static methods.
        /// </summary>
        public WindowsCredentialManager()
        {
        }

        public void DeleteCredential(string target) => CredentialManager.DeleteCredential(target);

        public void WriteCredential(string target, string username, string password, string comment, CredentialPersistence persistence) =>
            CredentialManager.WriteCredential(target, username, password, comment, persistence);

        /// <summary>
        /// Same as the overload above, but passes no comment.
        /// </summary>
        public void WriteCredential(string target, string username, string password, CredentialPersistence persistence) => 
            CredentialManager.WriteCredential(target, username, password, persistence);

        public Credential ReadCredential(string target) => CredentialManager.ReadCredential(target);

        /// <summary>
        /// Prompts in the console rather than a dialog. The caption defaults to null, and the save
        /// option defaults to unselected.
        /// </summary>
        public CredentialResult PromptForCredentialsConsole(string target, string captionText = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected) =>
            CredentialManager.PromptForCredentialsConsole(target, captionText, saveOption);

        /// <summary>
        /// owner is a native window handle passed through unchanged, with zero as the default.
        /// </summary>
        public CredentialResult PromptForCredentials(nint owner = 0, string target = null, string messageText = null, string captionText = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected) =>
            CredentialManager.PromptForCredentials(owner, target, messageText, captionText, saveOption);

        public IReadOnlyList<Credential> EnumerateCredentials(string target) => CredentialManager.EnumerateCredentials(target);

        /// <summary>
        /// Overload that passes no target.
        /// </summary>
        public IReadOnlyList<Credential> EnumerateCredentials() => CredentialManager.EnumerateCredentials();
    }
}
