/*
 * Attached-window holder that also exposes optional window bounds.
 */
using System.Drawing;

namespace LorraLia.Shared;

public interface IHasBoundsWindow : IHasAttachedWindow
{
    Rectangle? BoundsWindow { get; }
}
