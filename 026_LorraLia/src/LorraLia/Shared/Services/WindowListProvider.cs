using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using DynamicData;
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Services;

/// <summary>
/// The top-level windows of the desktop, wrapped by the window-handle provider. AllWindowList holds every window,
/// WindowList those that are not ignored; the ignored windows are the user's blacklist, keyed by handle.
/// On Windows the list is refreshed once a second; a window keeps its wrapper while its handle stays listed.
/// </summary>
public sealed class WindowListProvider : DisposableReactiveObject, IWindowListProvider
{
    private static readonly TimeSpan RefreshPeriod = TimeSpan.FromSeconds(1);

    private readonly IWindowHandleProvider windowHandleProvider;
    private readonly SourceList<IWindowHandle> allWindows = new();
    private readonly SourceCache<IWindowHandle, nint> userBlacklist = new(x => x.Handle);
    private readonly Lazy<IWindowHandle> desktopWindow;

    public WindowListProvider(IWindowHandleProvider windowHandleProvider)
    {
        this.windowHandleProvider = windowHandleProvider;
        desktopWindow = new Lazy<IWindowHandle>(() => windowHandleProvider.GetByWindowHandle(User32.GetDesktopWindow()));

        AllWindowList = allWindows.AsObservableList();
        IgnoredWindows = userBlacklist.AsObservableCache();
        BlacklistedWindows = userBlacklist.Connect().RemoveKey().AsObservableList();
        Func<IWindowHandle, bool> isNotIgnored = x => !userBlacklist.Lookup(x.Handle).HasValue;
        WindowList = allWindows.Connect()
            .Filter(userBlacklist.Connect().Select(_ => isNotIgnored).StartWith(isNotIgnored))
            .AsObservableList();

        if (OperatingSystem.IsWindows())
        {
            Observable.Timer(TimeSpan.Zero, RefreshPeriod)
                .Subscribe(_ => RefreshWindowList())
                .AddTo(Anchors);
        }
    }

    public IObservableList<IWindowHandle> AllWindowList { get; }

    public IObservableList<IWindowHandle> WindowList { get; }

    public IObservableList<IWindowHandle> BlacklistedWindows { get; }

    public IObservableCache<IWindowHandle, nint> IgnoredWindows { get; }

    public IWindowHandle DesktopWindow => desktopWindow.Value;

    public IWindowHandle ResolveByHandle(nint hWnd) => windowHandleProvider.GetByWindowHandle(hWnd);

    public IWindowHandle GetForegroundWindow() => ResolveByHandle(UnsafeNative.GetForegroundWindow());

    public void AddToUserBlacklist(IWindowHandle windowHandle) => userBlacklist.AddOrUpdate(windowHandle);

    public void RemoveFromUserBlacklist(IWindowHandle windowHandle) => userBlacklist.RemoveKey(windowHandle.Handle);

    public void RefreshWindowList()
    {
        var handles = new List<IntPtr>();
        User32.EnumWindows((hwnd, _) =>
        {
            handles.Add(hwnd);
            return true;
        }, IntPtr.Zero);
        RefreshWindowList(handles);
    }

    /// <summary>
    /// Drops the windows whose handles are gone and wraps the new ones, keeping the enumeration order for them.
    /// </summary>
    internal void RefreshWindowList(IReadOnlyCollection<IntPtr> handles)
    {
        lock (allWindows)
        {
            var current = handles.ToHashSet();
            var known = allWindows.Items.Select(x => x.Handle).ToHashSet();
            allWindows.Edit(list =>
            {
                list.RemoveMany(list.Where(x => !current.Contains(x.Handle)).ToArray());
                list.AddRange(handles.Where(x => !known.Contains(x)).Distinct().Select(windowHandleProvider.GetByWindowHandle));
            });
        }
    }
}
