/*
 * Reports whether safe mode is active and lets callers enter or leave it.
 */
using System.ComponentModel;

namespace LorraLia.Shared.Services;

public interface ISafeModeService : INotifyPropertyChanged
{
    bool IsInSafeMode { get; }
    void ExitSafeMode();
    void EnterSafeMode();
}
