/*
 * Blazor component for the aura tree that exposes injected application, licence and hub connection
 * popup services to its markup, and decides at initialization whether the licence warning is
 * shown.
 */
using LorraLia.Loader.Hub;
using LorraLia.Loader.Shared.Api;
using LorraLia.UI.AuraTree.ViewModels;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Wpf;
using TordaLor.Scaffolding;
using TordaLor.Services;
using Guard = TordaLor.Guard;

namespace LorraLia.UI.AuraTree;

public partial class AuraTreeComponent : BlazorReactiveComponent
{
    public bool ShowLicenseWarning { get; private set; }

    [Inject]
    public IApplicationAccessor ApplicationAccessor { get; init; }
    [Inject]
    public ILicenseAccessor LicenseAccessor { get; init; }
    [Inject]
    public IEyeHubConnectionPopup HubConnectionPopup { get; init; }

    /// <summary>
    /// Without a valid licence the tree shows the licence warning.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        // This is read only once, so a licence activated later is not reflected until the
        // component initializes again.
        ShowLicenseWarning = LicenseAccessor.ActiveLicense == null;
    }
}
