/*
 * Drag handler that refuses to start a drag from the new-item placeholder row and otherwise defers
 * to the library's default checks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GongSolutions.Wpf.DragDrop;
using TordaLor.Scaffolding;

namespace TordaLor.UI;

internal sealed class PlaceholderAwareDragHandler : DefaultDragHandler
{
    public override bool CanStartDrag(IDragInfo dragInfo)
    {
        // Both the drag data and the source item are compared with the placeholder.
        if (dragInfo.Data == CollectionView.NewItemPlaceholder || dragInfo.SourceItem == CollectionView.NewItemPlaceholder)
        {
            return false;
        }

        return base.CanStartDrag(dragInfo);
    }
}
