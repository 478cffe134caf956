/*
 * Object that reports its active window handle with change notification.
 */
using System.ComponentModel;
using TordaLor.Native;

namespace LorraLia.Shared;

public interface IHasAttachedWindow : INotifyPropertyChanged
{
    IWindowHandle ActiveWindow { get; }
}
