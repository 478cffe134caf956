/*
 * Handles drag-and-drop onto item lists, including lists built from a CompositeCollection.
 * DragOver chooses copy or move and picks the drop adorner. Drop checks that there is a target
 * list, a source list when moving, and a usable insert index, then hands off to DropItems.
 * DropItems flattens the dragged data and, on a move, removes it from the source, shifting the
 * index when source and target are the same list. It then inserts the items (cloning ICloneable
 * ones on copy or link) and may select them. GetList resolves which IList each step edits.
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
using DragDrop = GongSolutions.Wpf.DragDrop.DragDrop;

namespace TordaLor.UI;

internal sealed class CollectionDropHandler : DefaultDropHandler
{
    /// <summary>
    /// One stateless instance shared by every control that uses this handler.
    /// </summary>
    public static readonly CollectionDropHandler Instance = new();
    
    public override void DragOver(IDropInfo dropInfo)
    {
        // Returning here leaves Effects and the adorner as they came in.
        if (!CanAcceptData(dropInfo))
        {
            return;
        }

        if (dropInfo.VisualTargetItem is not null)
        {
            // A target item flagged to ignore drags gets no effect or adorner from this handler.
            if (DragDrop.GetDragSourceIgnore(dropInfo.VisualTargetItem) == true)
            {
                return;
            }
        }

        dropInfo.Effects = (ShouldCopyData(dropInfo) ? DragDropEffects.Copy : DragDropEffects.Move);

        // Dropping on the centre of a tree node highlights that node instead of drawing an
        // insertion line between nodes.
        var isTreeViewItemCenter = dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter) &&
            dropInfo.VisualTargetItem is TreeViewItem;

        dropInfo.DropTargetAdorner = isTreeViewItemCenter ? DropTargetAdorners.Highlight : DropTargetAdorners.Insert;
    }

    public override void Drop(IDropInfo dropInfo)
    {
        var targetCollection = GetList(dropInfo.TargetCollection);
        var sourceCollection = GetList(dropInfo.DragInfo.SourceCollection);

        if (targetCollection == null)
        {
            return;
        }

        // A move must remove items from a source list, so it needs one; a copy can come from a
        // source that isn't a list.
        if (sourceCollection == null && dropInfo.Effects.HasFlag(DragDropEffects.Move))
        {
            return;
        }

        // Rejects a negative index and any index above Count + 1.
        if (dropInfo.InsertIndex < 0 || dropInfo.InsertIndex - 1 > targetCollection.Count)
        {
            return;
        }

        DropItems(dropInfo);
    }

    private void DropItems(IDropInfo dropInfo)
    {
        if (dropInfo?.DragInfo == null)
        {
            return;
        }

        var insertIndex = dropInfo.InsertIndex;
        var target = dropInfo.VisualTarget as ItemsControl;

        IEditableCollectionView dstCollectionView = target?.Items;
        if (dstCollectionView != null)
        {
            // The placeholder row takes a slot in Items. At the beginning, index 0 becomes 1 so
            // items land after it. At the end with Items.Count 5, index 5 becomes 4 so items land
            // before it.
            switch (dstCollectionView.NewItemPlaceholderPosition)
            {
                //if NewItemPlaceholderPosition defined to be at start,
                //we should correct insert index to ignore create new item item
                case NewItemPlaceholderPosition.AtBeginning when insertIndex == 0:
                    insertIndex++;
                    break;
                
                //if NewItemPlaceholderPosition defined to be at end and insert index equals items count
                //we should decrement insert index by 1
                case NewItemPlaceholderPosition.AtEnd when insertIndex == target.Items.Count:
                    insertIndex--;
                    break;
            }
        }

        var realTargetCollection = GetList(dropInfo.TargetCollection);
        
        var data = DefaultDropHandler.ExtractData(dropInfo.Data).OfType<object>();
        
        // Each dragged value that is a non-string enumerable is split into its elements, so a
        // multi-selection inserts single items while a string stays whole.
        var sourceItems = data.SelectMany(d => d is IEnumerable enumerable and not string ? enumerable.OfType<object>() : new[] {d}).ToList();

        //remove moved items from the source collection and correct insert index, if drop into the same collection where items came from
        if (!ShouldCopyData(dropInfo))
        {
            var sourceListBeforeDrop = GetList(dropInfo.DragInfo.SourceCollection);
            if (sourceListBeforeDrop is not null)
            {
                // The query is lazy, so each IndexOf runs against the list after earlier removals;
                // items not found are skipped.
                var indices = sourceItems.Select(draggedItem => sourceListBeforeDrop.IndexOf(draggedItem)).Where(index => index != -1);

                foreach (var index in indices)
                {
                    sourceListBeforeDrop.RemoveAt(index);

                    if (realTargetCollection is null)
                    {
                        continue;
                    }
                        
                    //target collection and source collection are the same & drag item that goes prior to place original
                    if (Equals(sourceListBeforeDrop, realTargetCollection) && index < insertIndex)
                    {
                        insertIndex--;
                    }
                }
            }
        }
        
        if (realTargetCollection == null)
        {
            return;
        }

        var newItems = new List<object>();

        // Copy and Link clone items that implement ICloneable; other items, and all items on a
        // move, are inserted as the same instance.
        bool shouldCloneData = dropInfo.Effects.HasFlag(DragDropEffects.Copy) || dropInfo.Effects.HasFlag(DragDropEffects.Link);
            
        foreach (var o in sourceItems)
        {
            var itemToInsert = o;
            if (shouldCloneData)
            {
                if (o is ICloneable c)
                {
                    itemToInsert = c.Clone();
                }
            }

            newItems.Add(itemToInsert);
            // The post-increment keeps the dropped items in their dragged order.
            realTargetCollection.Insert(insertIndex++, itemToInsert);
        }
        
        // A TabControl always selects what was dropped; other ItemsControls do so only when their
        // SelectDroppedItems attached property is set.
        var selectDroppedItems = target is TabControl || (target != null && DragDrop.GetSelectDroppedItems(target));
        if (selectDroppedItems)
        {
            DefaultDropHandler.SelectDroppedItems(dropInfo, newItems, true, true);
        }
    }

    private IList GetList(IEnumerable enumerable)
    {
        if (enumerable is not CompositeCollection c)
        {
            return enumerable.TryGetList();
        }

        // Uses the first CollectionContainer whose collection resolves to a list and ignores loose
        // items; returns null if none resolves.
        var lists = c.OfType<CollectionContainer>()
            .Select(v => v.Collection)
            .Select(v => v.TryGetList());

        return lists.FirstOrDefault(x => x is not null);
    }
}
