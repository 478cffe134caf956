/*
 * Customizes list drag and drop on top of the library's default handler. DragOver decides whether
 * a drop is accepted and which effect and adorner to show. Drop first checks that the target list
 * can be resolved, that a move has a source list and that the insert index is in range, and only
 * then hands off to BaseDrop. A single shared Instance is exposed.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GongSolutions.Wpf.DragDrop;
using GongSolutions.Wpf.DragDrop.Utilities;

namespace TordaLor.UI;

internal sealed partial class ListDropHandler : DefaultDropHandler
{
    public override void DragOver(IDropInfo dropInfo)
    {
        // Returning early leaves Effects and the adorner unset for data the default handler cannot
        // accept.
        if (!DefaultDropHandler.CanAcceptData(dropInfo))
        {
            return;
        }

        // An item marked with the drag-source-ignore attached property rejects drops. Without a
        // target item the lookup is skipped, and a null result counts as not ignored.
        if ((dropInfo.VisualTargetItem != null
                ? GongSolutions.Wpf.DragDrop.DragDrop.GetDragSourceIgnore(dropInfo.VisualTargetItem)
                : null) == true)
        {
            return;
        }

        dropInfo.Effects = DefaultDropHandler.ShouldCopyData(dropInfo) ? DragDropEffects.Copy : DragDropEffects.Move;
        // A drop after a TreeViewItem is shown by highlighting that item. Every other position,
        // and every target that is not a tree item, shows the insertion marker.
        bool dropsIntoTreeItem = dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.AfterTargetItem) &&
                   dropInfo.VisualTargetItem is TreeViewItem;
        dropInfo.DropTargetAdorner = dropsIntoTreeItem ? DropTargetAdorners.Highlight : DropTargetAdorners.Insert;
    }

    public override void Drop(IDropInfo dropInfo)
    {
        // Either collection may be a CompositeCollection, and ResolveList reduces it to a single
        // IList.
        global::System.Collections.IList targetList = this.ResolveList(dropInfo.TargetCollection);
        global::System.Collections.IList sourceList = this.ResolveList(dropInfo.DragInfo.SourceCollection);
        if (targetList == null)
        {
            return;
        }

        // A copy can go ahead without a source list, but a move needs one to take the dragged
        // items from.
        if (sourceList == null && dropInfo.Effects.HasFlag(DragDropEffects.Move))
        {
            return;
        }

        // With 3 items in the target, InsertIndex 4 passes (4 - 1 = 3 is not > 3) and 5 is
        // rejected.
        if (dropInfo.InsertIndex < 0 || dropInfo.InsertIndex - 1 > targetList.Count)
        {
            return;
        }

        this.BaseDrop(dropInfo);
    }

    private global::System.Collections.IList ResolveList(global::System.Collections.IEnumerable collection)
    {
        if (collection is CompositeCollection compositeCollection)
        {
            // Takes the first CollectionContainer whose Collection resolves to a list and skips
            // the rest. If none resolves, the result is null.
            return (from i in
                    (from i in compositeCollection.OfType<CollectionContainer>()
                        select i.Collection)
                    select TypeUtilities.TryGetList(i)
                    into j
                    where j != null
                    select j).FirstOrDefault();
        }

        return TypeUtilities.TryGetList(collection);
    }

    public static readonly ListDropHandler Instance = new ListDropHandler();
}
