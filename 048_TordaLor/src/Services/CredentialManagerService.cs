/*
 * Exposes the static Meziantou.Framework.Win32.CredentialManager through the ICredentialManager
 * interface, so callers reach Windows Credential Manager via an instance rather than static calls.
 * Each method passes its arguments on unchanged and returns the library's result, and the class
 * keeps no state, so calls need no set order.
 */
namespace TordaLor.Services;
internal sealed class CredentialManagerService : ICredentialManager
{
    public void DeleteCredential(string applicationName)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(applicationName);
    }

    public void WriteCredential(string applicationName, string userName, string password, string comment, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, password, comment, persistence);
    }

    /// <summary>
    /// Same as the overload above but passes no comment argument, leaving that to the library.
    /// </summary>
    public void WriteCredential(string applicationName, string userName, string password, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, password, persistence);
    }

    public Meziantou.Framework.Win32.Credential ReadCredential(string applicationName)
    {
        // The ! operator only silences the compiler's nullable warning and adds no runtime check,
        // so whatever the library returns, null included, reaches the caller.
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(applicationName)!;
    }

    public Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string applicationName, string userName = null, Meziantou.Framework.Win32.CredentialSaveOption saveOption = default)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(applicationName, userName, saveOption)!;
    }

    public Meziantou.Framework.Win32.CredentialResult PromptForCredentials(nint owner = 0, string caption = null, string message = null, string userName = null, Meziantou.Framework.Win32.CredentialSaveOption saveOption = default)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, caption, message, userName, saveOption)!;
    }

    public System.Collections.Generic.IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter)!;
    }

    /// <summary>
    /// Passes no filter, unlike the overload above.
    /// </summary>
    public System.Collections.Generic.IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials()!;
    }
}
