using System.Reactive.Disposables;
using System.Reactive.Linq;
using AntDesign;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls;

[BlazorView(ViewTypeKey = nameof(ComplexContentAnchorEditorTemplate), DataContextType = typeof(IComplexPositionModel))]
public partial class ComplexContentAnchorEditorTemplate : BlazorReactiveComponent<IComplexPositionModel>
{
}
