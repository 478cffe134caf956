/*
 * Change-notifying contract for tracking native windows. It resolves handles, reports the
 * foreground and desktop windows, and exposes several live window lists plus a keyed cache of
 * ignored windows. Callers can add windows to or remove them from a user blacklist, and can force
 * a list refresh.
 */
using System.ComponentModel;
using DynamicData;
using TordaLor.Native;

namespace LorraLia.Shared.Services;

public interface IWindowListProvider : INotifyPropertyChanged
{
    public IWindowHandle ResolveByHandle(nint hWnd);
    
    public IWindowHandle GetForegroundWindow();

    public IObservableList<IWindowHandle> AllWindowList { get; }

    public IObservableList<IWindowHandle> WindowList { get; }
    
    public IObservableList<IWindowHandle> BlacklistedWindows { get; }

    /// <summary>
    /// The cache key type is nint, so ignored windows are looked up by their raw handle value.
    /// </summary>
    public IObservableCache<IWindowHandle, nint> IgnoredWindows { get; }

    public IWindowHandle DesktopWindow { get; }
    
    void AddToUserBlacklist(IWindowHandle windowHandle);

    void RemoveFromUserBlacklist(IWindowHandle windowHandle);

    void RefreshWindowList();
}
