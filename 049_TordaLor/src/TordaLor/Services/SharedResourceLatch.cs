using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Threading;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

/// <summary>
/// A counted latch: busy while at least one handle returned by Rent is not yet disposed.
/// </summary>
public interface ISharedResourceLatch : INotifyPropertyChanged
{
    string Name { get; set; }

    bool IsBusy { get; }

    IDisposable Rent();
}

/// <summary>
/// A busy latch and a pause latch of one UI resource.
/// </summary>
public interface IUiSharedResourceLatch : INotifyPropertyChanged
{
    bool IsBusy { get; }

    bool IsPaused { get; }

    IDisposable Pause();
}

public abstract class SharedResourceBase : DisposableReactiveObject, ISharedResourceLatch
{
    private int rentCount;
    private string name;

    public string Name
    {
        get => name;
        set => RaiseAndSetIfChanged(ref name, value);
    }

    public bool IsBusy => Volatile.Read(ref rentCount) > 0;

    public IDisposable Rent()
    {
        if (Interlocked.Increment(ref rentCount) == 1)
        {
            RaisePropertyChanged(nameof(IsBusy));
        }

        return Disposable.Create(() =>
        {
            if (Interlocked.Decrement(ref rentCount) == 0)
            {
                RaisePropertyChanged(nameof(IsBusy));
            }
        });
    }
}

/// <summary>
/// A named latch on its own.
/// </summary>
public sealed class SharedResourceLatch : SharedResourceBase
{
    public SharedResourceLatch(string name = null)
    {
        Name = name;
    }
}
