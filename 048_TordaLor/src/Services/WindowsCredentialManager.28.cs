/*
 * Implements ICredentialManager over the Windows Credential Manager by forwarding every call, with
 * its arguments unchanged, to the static Meziantou.Framework.Win32.CredentialManager and returning
 * its result. The class holds no state, so calls need no particular order.
 */
using System.Collections.Generic;

namespace TordaLor.Services
{
    internal sealed class WindowsCredentialManager : ICredentialManager
    {
        public void DeleteCredential(string target)
        {
            Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
        }

        public void WriteCredential(string target, string userName, string secret, string comment,
            Meziantou.Framework.Win32.CredentialPersistence persistence)
        {
            Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, comment, persistence);
        }

        /// <summary>
        /// Same as the overload above but without a comment argument; it calls the library overload
        /// that takes no comment.
        /// </summary>
        public void WriteCredential(string target, string userName, string secret,
            Meziantou.Framework.Win32.CredentialPersistence persistence)
        {
            Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, secret, persistence);
        }

        public Meziantou.Framework.Win32.Credential ReadCredential(string target)
        {
            return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
        }

        /// <summary>
        /// With no message or save option given, a null message and CredentialSaveOption.Unselected
        /// are passed on to the library.
        /// </summary>
        public Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string targetName,
            string message = null,
            Meziantou.Framework.Win32.CredentialSaveOption saveCredential = Meziantou.Framework.Win32
                .CredentialSaveOption.Unselected)
        {
            return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(targetName, message,
                saveCredential);
        }

        /// <summary>
        /// The default ownerWindow of 0 passes a null window handle, so the prompt has no owner
        /// window; the other defaults are null strings and Unselected.
        /// </summary>
        public Meziantou.Framework.Win32.CredentialResult PromptForCredentials(nint ownerWindow = 0,
            string targetName = null,
            string message = null,
            string caption = null,
            Meziantou.Framework.Win32.CredentialSaveOption saveCredential = Meziantou.Framework.Win32
                .CredentialSaveOption.Unselected)
        {
            return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(ownerWindow, targetName, message,
                caption, saveCredential);
        }

        /// <summary>
        /// The filter string goes to the library unchanged, and its list is returned as is.
        /// </summary>
        public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
        {
            return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
        }

        /// <summary>
        /// Calls the library overload without a filter.
        /// </summary>
        public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
        {
            return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
        }
    }
}
