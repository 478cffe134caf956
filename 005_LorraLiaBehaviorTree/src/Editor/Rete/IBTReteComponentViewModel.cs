/*
 * Declares the contract for a view model that shows one behavior tree as a Rete graph. It holds
 * the tree to display, flags for read-only mode, background and automatic layout, and the layout
 * algorithm and direction. Asynchronous calls zoom, arrange, and query viewport bounds, client
 * bounds and the mouse position.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using BlazorReteJs;
using BlazorReteJs.Api;
using DynamicData;
using DynamicData.Binding;
using DynamicData.Kernel;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Services;
using LorraLia.Shared.Services;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor.Rete;

public interface IBTReteComponentViewModel: IDisposableReactiveObject
{
    IBehaviorTreeNode BehaviorTree { get; set; }
    Boolean IsReadOnly { get; set; }
    /// <summary>
    /// IsLoaded has only a getter, so callers can read it but not set it through this interface.
    /// </summary>
    Boolean IsLoaded { get; }
    Boolean ShowBackground { get; set; }
    Boolean AutoArrange { get; set; }
    Boolean AutoZoom { get; set; }
    Boolean ArrangeAnimate { get; set; }
    ReteArrangeDirection ArrangeDirection { get; set; }
    ReteArrangeAlgorithm ArrangeAlgorithm { get; set; }
    Task Zoom();
    Task Arrange();
    Task<ReteRectangle> GetViewportBounds();
    Task<ReteRectangle> GetClientBounds();
    Task<RetePoint> GetMousePositionInViewport();
    /// <summary>
    /// The graph nodes of the tree, in the order they are shown.
    /// </summary>
    IReadOnlyList<BlazorReteNode<BTReteNodeParams>> Nodes { get; }
}
