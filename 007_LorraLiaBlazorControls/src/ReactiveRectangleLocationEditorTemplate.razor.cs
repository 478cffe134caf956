using System.Reactive.Disposables;
using System.Reactive.Linq;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Scaffolding;
using ReactiveRectangle = TordaLor.Scaffolding.ReactiveRectangle;

namespace LorraLia.Blazor.Controls;

[BlazorView(ViewTypeKey = nameof(ReactiveRectangleLocationEditorTemplate), DataContextType = typeof(ReactiveRectangle))]
public partial class ReactiveRectangleLocationEditorTemplate : BlazorReactiveComponent<ReactiveRectangle>
{
}
