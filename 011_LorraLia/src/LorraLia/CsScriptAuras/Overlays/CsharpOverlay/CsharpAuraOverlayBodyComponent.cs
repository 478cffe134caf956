/*
 * Blazor view over a C# aura overlay that receives a Unity container through property injection
 * and exposes it as ContentControlContainer.
 */
using System.Reactive.Disposables;
using System.Windows;
using JetBrains.Annotations;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using Unity;
using Unity.Lifetime;

namespace LorraLia.CsScriptAuras.Overlays.CsharpOverlay;

public class CsharpAuraOverlayBodyComponent : BlazorReactiveComponent<ICsharpAuraOverlay>
{
    [Dependency]
    public IUnityContainer ContentControlContainer { get; init; }
}
