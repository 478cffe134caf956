/*
 * Exposes the Windows credential store through the ICredentialManager interface by forwarding each
 * instance call to the static Meziantou.Framework.Win32.CredentialManager methods. The class holds
 * no state, so its methods need no particular call order. Each method passes its arguments through
 * unchanged and returns the library's result or lets its exceptions propagate.
 */
using System.Collections.Generic;
// ReSharper disable IdentifierTypo
// ReSharper disable InconsistentNaming

namespace TordaLor.Services
{
    internal sealed class Win32CredentialManager : ICredentialManager
    {
        public void DeleteCredential(string target)
        {
            Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
        }

        public void WriteCredential(string target, string username, string password, string comment,
            Meziantou.Framework.Win32.CredentialPersistence persistence)
        {
            Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, comment,
                persistence);
        }

        /// <summary>
        /// Differs from the overload above only in taking no comment argument, and it calls the
        /// matching shorter library overload.
        /// </summary>
        public void WriteCredential(string target, string username, string password,
            Meziantou.Framework.Win32.CredentialPersistence persistence)
        {
            Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, username, password, persistence);
        }

        public Meziantou.Framework.Win32.Credential ReadCredential(string target)
        {
            return Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
        }

        /// <summary>
        /// The defaults declared here (a null message and an unselected save option) are passed to
        /// the library exactly as given.
        /// </summary>
        public Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string target, string message = null,
            Meziantou.Framework.Win32.CredentialSaveOption option = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
        {
            return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, option);
        }

        /// <summary>
        /// Every parameter has a default, including an owner handle of zero, and each is forwarded
        /// in the same order.
        /// </summary>
        public Meziantou.Framework.Win32.CredentialResult PromptForCredentials(nint ownerHandle = 0, string target = null, string message = null,
            string caption = null, Meziantou.Framework.Win32.CredentialSaveOption option = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
        {
            return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(ownerHandle, target, message, caption, option);
        }

        public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
        {
            return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
        }

        /// <summary>
        /// Unlike the overload above, this one passes no filter and calls the library's
        /// parameterless enumeration.
        /// </summary>
        public IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
        {
            return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
        }
    }
}
