/*
 * Implements ICredentialManager by forwarding every call unchanged to the static
 * Meziantou.Framework.Win32.CredentialManager, so callers can depend on an interface instance
 * instead of the static API. No state is kept, so instances are interchangeable and calls need no
 * particular order. Results, nulls and exceptions come straight from the library.
 */
namespace TordaLor.Services;

internal sealed class CredentialManagerAdapter : ICredentialManager
{
    public CredentialManagerAdapter()
    {
    }

    public void DeleteCredential(string name)
    {
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(name);
    }

    public void WriteCredential(string name, string username, string password, string? comment, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(name, username, password, comment, persistence);
    }

    /// <summary>
    /// Overload without a comment argument, which calls the library's matching overload instead of
    /// passing null.
    /// </summary>
    public void WriteCredential(string name, string username, string password, Meziantou.Framework.Win32.CredentialPersistence persistence)
    {
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(name, username, password, persistence);
    }

    public Meziantou.Framework.Win32.Credential ReadCredential(string name)
    {
        return Meziantou.Framework.Win32.CredentialManager.ReadCredential(name);
    }
    
    /// <summary>
    /// A null result from the prompt is returned as is, so callers must check it.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult? PromptForCredentialsConsole(string target, string? message = null, Meziantou.Framework.Win32.CredentialSaveOption saveOption = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
    {
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, message, saveOption);
    }
       
    public Meziantou.Framework.Win32.CredentialResult? PromptForCredentials(nint owner = 0, string? message = null, string? userName = null, string? caption = null, Meziantou.Framework.Win32.CredentialSaveOption saveOption = Meziantou.Framework.Win32.CredentialSaveOption.Unselected)
    {
        // Arguments go positionally as owner, message, caption, userName, which differs from this
        // method's own parameter order.
        return Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, message, caption, userName, saveOption);
    }

    public System.Collections.Generic.IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter)
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);
    }

    /// <summary>
    /// Calls the library's parameterless overload instead of passing an empty filter.
    /// </summary>
    public System.Collections.Generic.IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials()
    {
        return Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
    }
}
