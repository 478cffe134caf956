/*
 * Handles drag-and-drop for WPF item lists through the GongSolutions drag-drop library, building
 * on its default handler. DragOver decides whether a drop is allowed, whether it copies or moves,
 * and which adorner to draw. Drop resolves the target and source as lists and then hands off to
 * InsertDroppedItems. InsertDroppedItems flattens the dragged data and removes moved items from
 * their source. It then inserts them, as clones when copying, at an index corrected for
 * placeholders and removals. TryGetList lets a CompositeCollection count as a list through its
 * first container that yields one.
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

internal sealed class CustomDropHandler : DefaultDropHandler
{
    /// <summary>
    /// The class declares no fields of its own, so this one shared instance can serve every control
    /// that uses it.
    /// </summary>
    public static readonly CustomDropHandler Instance = new CustomDropHandler();

    public override void DragOver(IDropInfo dropInfo)
    {
        var canAccept = CanAcceptData(dropInfo);
        // When the data can't be accepted, or the target item is marked to be ignored, Effects is
        // left untouched here.
        if (!canAccept)
        {
            return;
        }

        var targetItem = dropInfo.VisualTargetItem;
        var ignored = targetItem != null && GongSolutions.Wpf.DragDrop.DragDrop.GetDragSourceIgnore(targetItem);
        if (ignored)
        {
            return;
        }

        dropInfo.Effects = (ShouldCopyData(dropInfo)
                ? DragDropEffects.Copy
                : DragDropEffects.Move);

        // Dropping onto the middle of a TreeViewItem highlights that item; everywhere else an
        // insertion line shows the drop position.
        if (dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter) && dropInfo.VisualTargetItem is TreeViewItem)
        {
            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
        }
        else
        {
            dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
        }
    }

    public override void Drop(IDropInfo dropInfo)
    {
        var targetCollection = TryGetList(dropInfo.TargetCollection);
        var sourceCollection = TryGetList(dropInfo.DragInfo.SourceCollection);
        if (targetCollection == null)            // Can't insert into list
        {
            return;
        }

        // A move needs a source list to remove items from, so a move without one is dropped.
        if (sourceCollection == null && dropInfo.Effects.HasFlag(DragDropEffects.Move))
        {
            return;
        }

        // A negative insert index leaves the drop unhandled.
        if (dropInfo.InsertIndex < 0 || dropInfo.InsertIndex - 1 > targetCollection.Count)
        {
            return;
        }

        InsertDroppedItems(dropInfo);
    }

    private void InsertDroppedItems(IDropInfo dropInfo)
    {
        if (dropInfo?.DragInfo == null)
        {
            return;
        }

        var insertIndex = dropInfo.InsertIndex;
        var targetItemsControl = dropInfo.VisualTarget as System.Windows.Controls.ItemsControl;

        // New-item placeholders in an editable view are stepped over. With the placeholder at the
        // beginning, index 0 becomes 1, so items land after it. With the placeholder at the end,
        // an index equal to Items.Count is lowered by one, so items land before it.
        if (targetItemsControl?.Items is IEditableCollectionView {NewItemPlaceholderPosition: System.ComponentModel.NewItemPlaceholderPosition.AtBeginning} && insertIndex == 0)
        {
            insertIndex++;
        }
        else if (targetItemsControl?.Items is IEditableCollectionView {NewItemPlaceholderPosition: System.ComponentModel.NewItemPlaceholderPosition.AtEnd} && insertIndex == targetItemsControl.Items.Count)
        {
            insertIndex--;
        }

        var targetCollection = TryGetList(dropInfo.TargetCollection);

        // Dragged elements that are themselves enumerable, other than strings, are expanded one
        // level, so a dragged selection yields its items.
        var data = ExtractData(dropInfo.Data).OfType<object>().SelectMany(item => item is IEnumerable enumerable && item is not string ? enumerable.OfType<object>() : new[] {item}).ToList();

        if (!ShouldCopyData(dropInfo))
        {
            var sourceCollection = TryGetList(dropInfo.DragInfo.SourceCollection);
            if (sourceCollection != null)
            {
                // IndexOf runs lazily for each item after the previous removals. In the same list,
                // removing an item that sits before the insert point lowers insertIndex. For
                // example, moving index 1 to insert index 4 removes index 1 and then inserts at 3,
                // which is the same slot.
                foreach (var index in data.Select(sourceCollection.IndexOf).Where(x => x != -1))
                {
                    sourceCollection.RemoveAt(index);

                    if (targetCollection != null)
                    {
                        if (Equals(sourceCollection, targetCollection))
                        {
                            if (index < insertIndex)
                            {
                                insertIndex--;
                            }
                        }
                    }
                }
            }
        }

        if (targetCollection == null)
        {
            return;
        }

        var insertedItems = new List<object>();

        // Items are cloned only for Copy or Link effects, and only if they implement ICloneable;
        // otherwise the same instance is inserted.
        var cloneItems = dropInfo.Effects.HasFlag(DragDropEffects.Copy) || dropInfo.Effects.HasFlag(DragDropEffects.Link);
        foreach (var item in data)
        {
            var insertedItem = item;

            if (cloneItems && item is ICloneable cloneable)
            {
                insertedItem = cloneable.Clone();
            }

            insertedItems.Add(insertedItem);

            // The post-increment keeps the dropped items in drag order.
            targetCollection.Insert(insertIndex++, insertedItem);
        }

        // TabControls always select what was dropped; other controls do so only when the
        // SelectDroppedItems attached property is set.
        if (targetItemsControl is TabControl || targetItemsControl != null && GongSolutions.Wpf.DragDrop.DragDrop.GetSelectDroppedItems(targetItemsControl))
        {
            DefaultDropHandler.SelectDroppedItems(dropInfo, insertedItems, true, true);
        }
    }

    private IList TryGetList(IEnumerable enumerable)
    {
        // Only CollectionContainer entries are examined, and the first whose collection resolves
        // to a list is used.
        if (enumerable is CompositeCollection compositeCollection)
        {
            return compositeCollection
                .OfType<CollectionContainer>()
                .Select(x => x.Collection)
                .Select(x => x.TryGetList())
                .FirstOrDefault(x => x != null);
        }

        return enumerable.TryGetList();
    }
}
