/*
 * A service creates canvases. Each canvas is itself an on-screen object that holds other objects
 * in an observable cache keyed by OnScreenObjectId, and supports add-or-update, remove and clear.
 */
using System.Windows;
using DynamicData;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.ScreenOverlay;

public interface IOnScreenService
{
    IOnScreenCanvas Create();
    void ShowDevTools();
}

public interface IOnScreenCanvas : IOnScreenObject, IDisposableReactiveObject
{
    IObservableCache<IOnScreenObject, OnScreenObjectId> ObjectsById { get; }
    void AddOrUpdate(IOnScreenObject overlayObject);
    void Remove(IOnScreenObject overlayObject);
    void Clear();
    void ShowDevTools();
}
