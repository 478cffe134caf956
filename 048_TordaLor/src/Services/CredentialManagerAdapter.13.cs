/*
 * Puts the static Meziantou.Framework.Win32.CredentialManager API behind the ICredentialManager
 * interface, so callers reach the Windows credential store through an instance that can be
 * swapped. Each method passes its arguments unchanged to the static method of the same name and
 * returns that result as is. No state is held, so calls need no set order.
 */
using System;
using System.Collections.Generic;

namespace TordaLor.Services
{
    /// <summary>
    /// The class adds no logic of its own, so missing targets and failures behave exactly as the
    /// library calls do.
    /// </summary>
    internal sealed class CredentialManagerAdapter : ICredentialManager {
        public void DeleteCredential(string target)
        {
            Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
        }

        public void WriteCredential(string target, string username, string password, string comment, Meziantou.Framework.Win32.CredentialPersistence persistence)
        {
            Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, comment, persistence);
        }

        /// <summary>
        /// Overload without a comment argument; it goes to the matching library overload.
        /// </summary>
        public void WriteCredential(string target, string username, string password, Meziantou.Framework.Win32.CredentialPersistence persistence)
        {
            Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, persistence);
        }

        public Meziantou.Framework.Win32.Credential ReadCredential(string target)
        {
            return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
        }

        public Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string target, string? default_username = null, Meziantou.Framework.Win32.CredentialSaveOption save = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
        {
            return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, default_username, save);
        }

        /// <summary>
        /// ownerHandle defaults to IntPtr.Zero, and save defaults to Unselected, the same as in the
        /// console prompt.
        /// </summary>
        public Meziantou.Framework.Win32.CredentialResult PromptForCredentials(IntPtr ownerHandle = default, string? errorMessage = null, string? target = null, string? message = null, Meziantou.Framework.Win32.CredentialSaveOption save = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
        {
            return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(ownerHandle, errorMessage, target, message, save);
        }

        public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
        {
            return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
        }

        /// <summary>
        /// Overload of the method above that takes no filter.
        /// </summary>
        public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
        {
            return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
        }
    }
}
