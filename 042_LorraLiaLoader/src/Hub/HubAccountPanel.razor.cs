/*
 * Blazor component backing for an account panel: it receives authentication, license, notification
 * and JsPoeBlazorUtils services by injection and exposes one command that calls
 * CancelBrowserLogin.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using TordaLor.Blazor;
using LorraLia.Loader.Shared.Api;
using LorraLia.Loader.Shared.Services;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;
using LorraLia.Blazor.Shared.Services;
    
namespace LorraLia.Loader.Hub;

/// <summary>
/// Shows account and license state, with logout (signing out of the hub).
/// </summary>
public partial class HubAccountPanel : BlazorReactiveComponent
{
    public HubAccountPanel()
    {
        // The lambda reads Authentication only when the command runs, because Blazor sets injected
        // properties after the constructor has finished.
        LogoutCommand = CommandWrapper.Create(() => Authentication.CancelBrowserLogin());
    }

    public ICommandWrapper LogoutCommand { get; }

    [Inject] public IBrowserAuthenticationService Authentication { get; init; }
    [Inject] public ILicenseAccessor LicenseAccessor { get; init; }
    [Inject] public IJsPoeBlazorUtils JsPoeBlazorUtils { get; init; }
    [Inject] public IAuraNotificationService AuraNotificationService { get; init; }

    public ValidationMessageStore ValidationMessageStore { get; private set; }
    
    /// <summary>
    /// Constant false; nothing here can change it.
    /// </summary>
    public bool IsTemporaryUser => false;
}
