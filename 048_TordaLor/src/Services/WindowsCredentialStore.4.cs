/*
 * Implements ICredentialManager by forwarding every call unchanged to the static Meziantou
 * CredentialManager, which wraps the Windows credential store. The class holds no state and adds
 * no checks, so any exception or null result comes straight from the library to the caller.
 */
using Meziantou.Framework.Win32;
using TordaLor.Services;
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.AccessControl;

namespace TordaLor.Services
{
    internal sealed class WindowsCredentialStore : ICredentialManager
    {
        public void DeleteCredential(string target)
        {
            Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
        }

        /// <summary>
        /// This overload also stores a comment with the credential; the overload below omits it.
        /// </summary>
        public void WriteCredential(string target, string username, string password, string comment, CredentialPersistence credentialPersistence)
        {
            Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, comment, credentialPersistence);
        }

        public void WriteCredential(string target, string username, string password, CredentialPersistence credentialPersistence)
        {
            Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, credentialPersistence);
        }

        public Credential ReadCredential(string target)
        {
            return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
        }

        /// <summary>
        /// The default null username and Unselected save option are passed through as given.
        /// </summary>
        public CredentialResult PromptForCredentialsConsole(string captionText, string username = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
        {
            return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(captionText, username, saveOption);
        }

        /// <summary>
        /// Arguments are passed positionally with message ahead of captionText, which is a
        /// different order from this method's parameters.
        /// </summary>
        public CredentialResult PromptForCredentials(nint ownerWindowHandle = 0, string captionText = null, string message = null, string username = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
        {
            return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(ownerWindowHandle, message, captionText, username, saveOption);
        }

        /// <summary>
        /// Returns only credentials whose target names match namePrefix; the overload below returns
        /// all of them.
        /// </summary>
        public IReadOnlyList<Credential> EnumerateCredentials(string namePrefix)
        {
            return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(namePrefix);
        }

        public IReadOnlyList<Credential> EnumerateCredentials()
        {
            return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
        }
    }
}
