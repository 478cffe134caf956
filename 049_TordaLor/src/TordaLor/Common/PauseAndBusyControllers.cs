using System;
using System.ComponentModel;

namespace TordaLor.Common;

/// <summary>
/// Paused while any handle returned by Pause is held.
/// </summary>
public interface IPauseController : INotifyPropertyChanged
{
    bool IsPaused { get; }

    IDisposable Pause();
}

/// <summary>
/// Busy while any handle returned by Busy is held.
/// </summary>
public interface IBusyController : INotifyPropertyChanged
{
    bool IsBusy { get; }

    IDisposable Busy();
}
