/*
 * Exposes the Windows Credential Manager functions of Meziantou.Framework.Win32 through the
 * ICredentialManager interface, so callers can hold an instance instead of calling the static
 * library class. Each method passes its arguments unchanged to the library method of the same name
 * and returns its result. The class keeps no state, so calls need no particular order.
 */
using System;
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services
{
    internal sealed class CredentialManagerForwarder : ICredentialManager
    {
        /// <summary>
        /// The constructor does no work, so every instance behaves the same.
        /// </summary>
        public CredentialManagerForwarder()
        {
        }

        public void DeleteCredential(string target)
        {
            // The global:: qualifier keeps this and each later call bound to the library's class,
            // even if a type or namespace of the same name exists under TordaLor.
            global::Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
        }

        public void WriteCredential(string target, string username, string password, string comment, CredentialPersistence credentialPersistence)
        {
            global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, comment, credentialPersistence);
        }

        /// <summary>
        /// This overload has no comment parameter and uses the library's matching overload.
        /// </summary>
        public void WriteCredential(string target, string username, string password, CredentialPersistence credentialPersistence)
        {
            global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, credentialPersistence);
        }

        public Credential ReadCredential(string target)
        {
            return global::Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
        }

        /// <summary>
        /// Default argument values come from the static type at the call site, so a call made
        /// through ICredentialManager uses that interface's defaults, not these.
        /// </summary>
        public CredentialResult PromptForCredentialsConsole(string target, string message = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
        {
            return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, saveCredential);
        }

        /// <summary>
        /// The default ownerWindowHandle is IntPtr.Zero, which is passed on unchanged as the owner.
        /// </summary>
        public CredentialResult PromptForCredentials(IntPtr ownerWindowHandle = default, string target = null, string message = null, string caption = null, CredentialSaveOption saveCredential = CredentialSaveOption.Unselected)
        {
            return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(ownerWindowHandle, target, message, caption, saveCredential);
        }

        public IReadOnlyList<Credential> EnumerateCredentials(string filter)
        {
            return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
        }

        /// <summary>
        /// With no filter argument, this uses the library overload that takes no filter.
        /// </summary>
        public IReadOnlyList<Credential> EnumerateCredentials()
        {
            return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
        }
    }
}
