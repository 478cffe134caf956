/*
 * Keeps the new-item placeholder from being dragged, whether it appears as the drag data or as the
 * source item; every other drag uses the library's default check.
 */
namespace TordaLor.UI;

using System.Windows;
using System.Windows.Controls;
using GongSolutions.Wpf.DragDrop;
using System.Windows.Data;
using TordaLor.UI;
using TordaLor.Scaffolding.WPF;

internal sealed class NewItemAwareDragHandler : GongSolutions.Wpf.DragDrop.DefaultDragHandler
{
    public override bool CanStartDrag(IDragInfo dragInfo)
    {
        return dragInfo.Data == CollectionView.NewItemPlaceholder || dragInfo.SourceItem == CollectionView.NewItemPlaceholder
            ? false
            : base.CanStartDrag(dragInfo);
    }
}
