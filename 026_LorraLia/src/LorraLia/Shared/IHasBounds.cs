/*
 * Exposes a nullable rectangle, plus change notification, for window-attached objects.
 */
using System.ComponentModel;
using System.Drawing;

namespace LorraLia.Shared
{
    public interface IHasBounds : IHasAttachedWindow, INotifyPropertyChanged
    {
        Rectangle? BoundsWindow { get; }
    }
}
