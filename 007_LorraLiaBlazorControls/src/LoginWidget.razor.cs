/*
 * Login component whose license accessor and popup displayer come from dependency injection.
 */
using LorraLia.Loader.Shared.Api;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Controls;

public partial class LoginWidget : BlazorReactiveComponent
{
    [Inject]
    public ILicenseAccessor LicenseAccessor { get; init; }
    
    /// <summary>
    /// Blazor sets injected properties after construction.
    /// </summary>
    [Inject]
    public ILoginPopupDisplayer PopupDisplayer { get; init; }
}
