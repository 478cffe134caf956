/*
 * Exposes the static Windows Credential Manager API from Meziantou.Framework.Win32 through the
 * ICredentialManager interface, so callers can depend on an instance that can be swapped out. Each
 * member passes its arguments unchanged to the static CredentialManager method of the same name
 * and returns that method's result. The class holds no state of its own.
 */
using System.Collections.Generic;
using Meziantou.Framework.Win32;

namespace TordaLor.Services;

internal sealed class CredentialManagerAdapter : ICredentialManager
{
   public void DeleteCredential(string target)
    {
        CredentialManager.DeleteCredential(target);
    }

    public void WriteCredential(string target, string username, string password, string comment, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, username, password, comment, persistence);
    }

    /// <summary>
    /// This overload calls the library's own four-argument overload instead of supplying a default
    /// comment.
    /// </summary>
    public void WriteCredential(string target, string username, string password, CredentialPersistence persistence)
    {
        CredentialManager.WriteCredential(target, username, password, persistence);
    }

    public Credential ReadCredential(string target)
    {
        return CredentialManager.ReadCredential(target);
    }

    public CredentialResult PromptForCredentialsConsole(string caption, string message = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentialsConsole(caption, message, saveOption);
    }

    /// <summary>
    /// The owner handle defaults to zero and is passed through unchanged, like the other optional
    /// arguments.
    /// </summary>
    public CredentialResult PromptForCredentials(nint owner = default, string target = null, string message = null, string caption = null, CredentialSaveOption saveOption = CredentialSaveOption.Unselected)
    {
        return CredentialManager.PromptForCredentials(owner, target, message, caption, saveOption);
    }

	public IReadOnlyList<Credential> EnumerateCredentials(string filter)
	{
        return CredentialManager.EnumerateCredentials(filter);
	}

	/// <summary>
	/// The parameterless library overload is called here, rather than the filtered one with a null
	/// filter.
	/// </summary>
	public IReadOnlyList<Credential> EnumerateCredentials()
	{
        return CredentialManager.EnumerateCredentials();
	}
}
