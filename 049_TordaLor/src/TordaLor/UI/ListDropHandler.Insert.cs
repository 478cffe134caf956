using GongSolutions.Wpf.DragDrop;

namespace TordaLor.UI;

internal sealed partial class ListDropHandler
{
    /// <summary>
    /// Moves (or copies) the dragged items into the target list at the insert index.
    /// </summary>
    private void BaseDrop(IDropInfo dropInfo)
    {
        base.Drop(dropInfo);
    }
}
