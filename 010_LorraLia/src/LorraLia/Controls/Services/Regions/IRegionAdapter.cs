/*
 * Declares a region adapter exposing its Output as a ReactiveRectangle, and a window-specific
 * version that adds context, bounds and attached window capabilities, a linked list-state
 * evaluator and a settable flag.
 */
using System.Windows;
using System.Windows.Media;
using DynamicData.Binding;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Point = System.Drawing.Point;
using TordaLor;
using Size = System.Drawing.Size;
using LorraLia.Shared.Bindings;
using TordaLor.Logging;
using ReactiveUI;

namespace LorraLia.Controls.Services.Regions
{
    public interface IRegionAdapter
    {
        ReactiveRectangle Output { get; }
    }
    
    /// <summary>
    /// Inherits IRegionAdapter, so Output is available here too.
    /// </summary>
    public interface IWindowRegionAdapter : IDisposableReactiveObject, ICanSetContext, IHasContext, IHasBoundsWindow, IHasAttachedWindow, IRegionAdapter
    {
        IAuraListStateEvaluator LinkedAuras { get; }

        bool RecalculateToAbsolute { get; set; }
    }
}
