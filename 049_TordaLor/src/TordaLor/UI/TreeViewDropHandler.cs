/*
 * Handles drag-and-drop onto tree views through the GongSolutions library. DragOver picks copy or
 * move and shows a highlight over the center of a TreeViewItem, or an insert line otherwise. Drop
 * checks the target list, the source list and the insert index, then calls InsertItemOperation.
 * That method removes moved items from the source, inserts them at the adjusted index and can
 * select them. GetList resolves both collections to an IList, including collections wrapped in a
 * CompositeCollection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GongSolutions.Wpf.DragDrop;
using GongSolutions.Wpf.DragDrop.Utilities;

namespace TordaLor.UI;

internal sealed class TreeViewDropHandler : DefaultDropHandler
{
    /// <summary>
    /// Shared instance, since this class declares no instance state and one object can serve every
    /// bound control.
    /// </summary>
    public static readonly TreeViewDropHandler Instance = new TreeViewDropHandler();

    public override void DragOver(IDropInfo dropInfo)
    {
        // When the data can't be accepted, Effects and the adorner are left unchanged.
        if (CanAcceptData(dropInfo) == false)
        {
            return;
        }
        var visualTargetItem = dropInfo.VisualTargetItem;
        if (visualTargetItem != null)
        {
            // Items marked with the DragSourceIgnore attached property are not accepted as targets
            // either.
            if (GongSolutions.Wpf.DragDrop.DragDrop.GetDragSourceIgnore(dropInfo.VisualTargetItem) == true)
            {
                return;
            }
        }
        dropInfo.Effects = ShouldCopyData(dropInfo) ? DragDropEffects.Copy : DragDropEffects.Move;

        // The highlight appears only over the middle band of a TreeViewItem. Near its edges, or
        // over any other item, an insert line is shown instead.
        var isTreeItem = dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter) &&
                                dropInfo.VisualTargetItem is TreeViewItem;

        dropInfo.DropTargetAdorner = isTreeItem ? DropTargetAdorners.Highlight : DropTargetAdorners.Insert;
    }

    public override void Drop(IDropInfo dropInfo)
    {
        var destinationList = GetList(dropInfo.TargetCollection);
        var sourceList = GetList(dropInfo.DragInfo.SourceCollection);

        if (destinationList == null)
        {
            return;
        }

        // A move must remove the items from their source, so it needs a source list; a copy does
        // not.
        if (sourceList == null && dropInfo.Effects.HasFlag(DragDropEffects.Move))
        {
            return;
        }

        // Accepts insert indexes from 0 up to destinationList.Count + 1.
        if (dropInfo.InsertIndex < 0 || dropInfo.InsertIndex - 1 > destinationList.Count)
        {
            return;
        }

        InsertItemOperation(dropInfo);
    }

    /// <summary>
    /// Moved items are removed from the source before any insertion, and destinationIndex is
    /// corrected as they go.
    /// </summary>
    private void InsertItemOperation(IDropInfo dropInfo)
    {
        var dragInfo = dropInfo != null ? dropInfo.DragInfo : null;
        if (dragInfo == null)
        {
            return;
        }

        var destinationIndex = dropInfo.InsertIndex;
        var defaultCollectionView = dropInfo.VisualTarget as ItemsControl;
        // ItemsControl.Items implements IEditableCollectionView, which reports where a new-item
        // placeholder row sits.
        IEditableCollectionView nestedCollectionView = defaultCollectionView != null 
            ? defaultCollectionView.Items 
            : null;
        if (nestedCollectionView != null)
        {
            var newItemPlaceholderPosition = nestedCollectionView.NewItemPlaceholderPosition;
            // Keeps dropped items off the placeholder row. A drop at 0 before a leading
            // placeholder goes to 1, and a drop at Items.Count after a trailing placeholder goes
            // to Count - 1.
            if (newItemPlaceholderPosition == NewItemPlaceholderPosition.AtBeginning && destinationIndex == 0)
            {
                destinationIndex++;
            }
            else if (newItemPlaceholderPosition == NewItemPlaceholderPosition.AtEnd && destinationIndex == defaultCollectionView.Items.Count)
            {
                destinationIndex--;
            }
        }

        var destinationList = GetList(dropInfo.TargetCollection);
        // A dragged item that is itself IEnumerable, other than a string, adds its elements, not itself.
        var itemsToDrop = ExtractData(dropInfo.Data).OfType<object>().SelectMany(item => item is not IEnumerable or string ? new object[] {item} : (item as IEnumerable).OfType<object>()).ToList();
        if (!ShouldCopyData(dropInfo))
        {
            var sourceList = GetList(dropInfo.DragInfo.SourceCollection);
            if (sourceList != null)
            {
                // Each IndexOf runs lazily, after the previous RemoveAt, so the indexes stay
                // current. Items not found in the source are skipped.
                foreach (var index in itemsToDrop.Select(item => sourceList.IndexOf(item)).Where(index => index != -1))
                {
                    sourceList.RemoveAt(index);
                    // In a same-list move, removing an item that sits before the target shifts the
                    // target down. Example: dragging A in [A,B,C,D] to index 3 removes index 0,
                    // the index drops to 2, and the result is [B,C,A,D].
                    if (destinationList != null && Equals(sourceList, destinationList) && index < destinationIndex)
                    {
                        destinationIndex--;
                    }
                }
            }
        }

        if (destinationList == null)
        {
            return;
        }

        var droppedItems = new List<object>();
        // Link counts as a copy here, so linked drops also clone ICloneable items.
        var copyDropItems = dropInfo.Effects.HasFlag(DragDropEffects.Copy) || dropInfo.Effects.HasFlag(DragDropEffects.Link);

        // Items that are not ICloneable are inserted as the same reference. The post-increment
        // keeps the dropped items in their dragged order.
        foreach (var item in itemsToDrop)
        {
            var clone = item;
            if (copyDropItems)
            {
                if (item is ICloneable cloneable)
                {
                    clone = cloneable.Clone();
                }
            }
            droppedItems.Add(clone);
            destinationList.Insert(destinationIndex++, clone);
        }

        // A TabControl target always selects what was dropped; other controls do so only when
        // their SelectDroppedItems attached property is true.
        var selectDroppedItems = defaultCollectionView is TabControl ||
                                 (defaultCollectionView != null && GongSolutions.Wpf.DragDrop.DragDrop.GetSelectDroppedItems(defaultCollectionView));
        if (selectDroppedItems)
        {
            SelectDroppedItems(dropInfo, droppedItems, true, true);
        }
    }

    private IList GetList(IEnumerable enumerable)
    {
        // Only CollectionContainer entries are considered. The first one whose collection yields
        // an IList is used, and null is returned when none does.
        if (enumerable is CompositeCollection compositeCollection)
        {
            return compositeCollection
                .OfType<CollectionContainer>()
                .Select(container => container.Collection)
                .Select(collection => TypeUtilities.TryGetList(collection))
                .Where(list => list != null)
                .FirstOrDefault();
        }
        return TypeUtilities.TryGetList(enumerable);
    }
}
