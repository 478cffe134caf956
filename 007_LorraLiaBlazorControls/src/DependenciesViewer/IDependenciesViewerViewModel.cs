/*
 * View model contract for the dependencies viewer, exposing a links evaluator, a read-only
 * observable collection of linked auras and the web dependencies graph.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using AntDesign;
using BlazorReteJs;
using DynamicData;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;
using TordaLor.Blazor.Controls;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls.DependenciesViewer;

public interface IDependenciesViewerViewModel : IDisposableReactiveObject
{
    /// <summary>
    /// Settable, unlike the other two members, which are read-only.
    /// </summary>
    IAuraListStateEvaluator Links { get; set; }

    IReadOnlyObservableCollection<IAura> LinkedAuras { get; }

    IWebAuraDependenciesGraph DependenciesGraph { get; }
}
