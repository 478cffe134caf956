using Meziantou.Framework.Win32;

namespace TordaLor.Services;

/// <summary>
/// Holds no state: every member forwards its arguments unchanged to the static Meziantou
/// CredentialManager, so results and exceptions are the library's own.
/// </summary>
internal sealed class WindowsCredentialManager : ICredentialManager
{
    public void DeleteCredential(string target)
    {
        global::Meziantou.Framework.Win32.CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string userName, string password, string comment, global::Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, password, comment, persistence);
    }

    /// <summary>
    /// Same as the overload above, but no comment is passed for the stored entry.
    /// </summary>
    public void WriteCredential(string target, string userName, string password, global::Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        global::Meziantou.Framework.Win32.CredentialManager.WriteCredential(target, userName, password, persistence);
    }

    public global::Meziantou.Framework.Win32.Credential ReadCredential(string target)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.ReadCredential(target);
    }

    /// <summary>
    /// By default no user name is prefilled and the save option starts unselected.
    /// </summary>
    public global::Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string target, string userName = null, global::Meziantou.Framework.Win32.CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, userName, saveOption);
    }

    /// <summary>
    /// With the default parentWindow of 0, no owner handle is passed, so the dialog is not tied to
    /// any application window.
    /// </summary>
    public global::Meziantou.Framework.Win32.CredentialResult PromptForCredentials(nint parentWindow = 0, string target = null, string userName = null, string message = null, global::Meziantou.Framework.Win32.CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(parentWindow, target, userName, message, saveOption);
    }

    public global::System.Collections.Generic.IReadOnlyList<global::Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    public global::System.Collections.Generic.IReadOnlyList<global::Meziantou.Framework.Win32.Credential> EnumerateCredentials()
    {
        return global::Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
