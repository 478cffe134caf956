using AntDesign;
using LorraLia.UI.Core.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;
using System.Reactive.Linq;
using TordaLor.Modularity;

namespace LorraLia.UI.Core.Views;

/// <summary>
/// Only registered by hand, never picked up by automatic view discovery.
/// </summary>
[BlazorView(IsForManualRegistrationOnly = true)]
public partial class ErrorsTableComponent : BlazorReactiveComponent<ICanSetErrors>
{
}
