/*
 * Exposes the static Meziantou.Framework.Win32.CredentialManager API through the
 * ICredentialManager interface, so callers work with an instance instead of calling the static
 * class directly. Each member forwards its arguments unchanged to the library method of the same
 * name and returns its result. The adapter has no state, caching or checks of its own, so its
 * behavior on null, missing entries or failures is the library's.
 */
namespace TordaLor.Services;

internal sealed class CredentialManagerAdapter : ICredentialManager
{
    public void DeleteCredential(string applicationName) => 
        Meziantou.Framework.Win32.CredentialManager.DeleteCredential(applicationName);

    public void WriteCredential(string applicationName, string userName, string secret, string comment, Meziantou.Framework.Win32.CredentialPersistence persistence) => 
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, comment, persistence);

    /// <summary>
    /// This overload has no comment argument and forwards to the matching library overload, rather
    /// than passing a default comment to the five-argument one.
    /// </summary>
    public void WriteCredential(string applicationName, string userName, string secret, Meziantou.Framework.Win32.CredentialPersistence persistence) => 
        Meziantou.Framework.Win32.CredentialManager.WriteCredential(applicationName, userName, secret, persistence);

    public Meziantou.Framework.Win32.Credential ReadCredential(string applicationName) => 
        Meziantou.Framework.Win32.CredentialManager.ReadCredential(applicationName);

    /// <summary>
    /// C# binds optional-parameter defaults to the compile-time type, so these defaults apply only
    /// when a call is made through the concrete class.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentialsConsole(string target, string userName = null, Meziantou.Framework.Win32.CredentialSaveOption saveCredential = Meziantou.Framework.Win32.CredentialSaveOption.Unselected) => 
        Meziantou.Framework.Win32.CredentialManager.PromptForCredentialsConsole(target, userName, saveCredential);

    /// <summary>
    /// The owner window handle is passed as nint, and its default of zero is forwarded as is.
    /// </summary>
    public Meziantou.Framework.Win32.CredentialResult PromptForCredentials(nint owner = default, string messageText = null, string captionText = null, string userName = null, Meziantou.Framework.Win32.CredentialSaveOption saveCredential = Meziantou.Framework.Win32.CredentialSaveOption.Unselected) => 
        Meziantou.Framework.Win32.CredentialManager.PromptForCredentials(owner, messageText, captionText, userName, saveCredential);

    public System.Collections.Generic.IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials(string filter) => 
        Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials(filter);

    /// <summary>
    /// This overload forwards to the library's unfiltered call rather than passing null to the
    /// filtered overload.
    /// </summary>
    public System.Collections.Generic.IReadOnlyList<Meziantou.Framework.Win32.Credential> EnumerateCredentials() => 
        Meziantou.Framework.Win32.CredentialManager.EnumerateCredentials();
}
