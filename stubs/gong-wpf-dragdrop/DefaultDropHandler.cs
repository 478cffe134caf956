// Stand-in for gong-wpf-dragdrop (not served): the default drop handler, which moves (or, with Ctrl
// held, copies) the dragged items into the target collection at the insert index.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GongSolutions.Wpf.DragDrop.Utilities;

namespace GongSolutions.Wpf.DragDrop;

public class DefaultDropHandler : IDropTarget
{
    public virtual void DragOver(IDropInfo dropInfo)
    {
        if (!CanAcceptData(dropInfo))
        {
            return;
        }

        dropInfo.Effects = ShouldCopyData(dropInfo) ? DragDropEffects.Copy : DragDropEffects.Move;
        dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
    }

    public virtual void Drop(IDropInfo dropInfo)
    {
        if (dropInfo?.DragInfo == null)
        {
            return;
        }

        var target = dropInfo.TargetCollection.TryGetList();
        if (target == null)
        {
            return;
        }

        var items = ExtractData(dropInfo.Data).OfType<object>().ToList();
        var insertIndex = Math.Clamp(dropInfo.UnfilteredInsertIndex, 0, target.Count);
        if (!ShouldCopyData(dropInfo))
        {
            var source = dropInfo.DragInfo.SourceCollection.TryGetList();
            if (source != null)
            {
                foreach (var item in items)
                {
                    var index = source.IndexOf(item);
                    if (index < 0)
                    {
                        continue;
                    }

                    source.RemoveAt(index);
                    // Removing ahead of the insert point in the same list shifts it left.
                    if (ReferenceEquals(source, target) && index < insertIndex)
                    {
                        insertIndex--;
                    }
                }
            }
        }

        var dropped = new List<object>();
        foreach (var item in items)
        {
            var toInsert = ShouldCopyData(dropInfo) && item is ICloneable cloneable ? cloneable.Clone() : item;
            target.Insert(insertIndex++, toInsert);
            dropped.Add(toInsert);
        }

        if (dropInfo.VisualTarget != null && DragDrop.GetSelectDroppedItems(dropInfo.VisualTarget))
        {
            SelectDroppedItems(dropInfo, dropped, true, true);
        }
    }

    /// <summary>
    /// True when the target is a list whose element type takes every dragged item.
    /// </summary>
    public static bool CanAcceptData(IDropInfo dropInfo)
    {
        if (dropInfo?.DragInfo == null)
        {
            return false;
        }

        var target = dropInfo.TargetCollection.TryGetList();
        if (target == null || target.IsReadOnly || target.IsFixedSize)
        {
            return false;
        }

        var elementType = GetElementType(target);
        return ExtractData(dropInfo.Data).OfType<object>().All(x => elementType.IsInstanceOfType(x));
    }

    /// <summary>
    /// Items are copied while Ctrl is held and moved otherwise.
    /// </summary>
    public static bool ShouldCopyData(IDropInfo dropInfo)
    {
        return dropInfo?.DragInfo != null && dropInfo.KeyStates.HasFlag(DragDropKeyStates.ControlKey);
    }

    /// <summary>
    /// The dragged items: the data itself when it is a collection (a string counts as one item),
    /// else the data as a single item.
    /// </summary>
    public static IEnumerable ExtractData(object data)
    {
        return data is IEnumerable enumerable and not string ? enumerable : new[] { data };
    }

    public static void SelectDroppedItems(IDropInfo dropInfo, IEnumerable items, bool applyTemplate = true, bool focusVisualTarget = true)
    {
        var dropped = items.OfType<object>().ToArray();
        switch (dropInfo.VisualTarget)
        {
            case ListBox { SelectionMode: not SelectionMode.Single } listBox:
                listBox.SelectedItems.Clear();
                foreach (var item in dropped)
                {
                    listBox.SelectedItems.Add(item);
                }
                break;
            case Selector selector when dropped.Length > 0:
                selector.SelectedItem = dropped[^1];
                break;
        }

        if (applyTemplate && dropInfo.VisualTarget is Control control)
        {
            control.ApplyTemplate();
        }

        if (focusVisualTarget)
        {
            dropInfo.VisualTarget?.Focus();
        }
    }

    private static Type GetElementType(IList list)
    {
        var listInterface = list.GetType().GetInterfaces()
            .FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IList<>));
        return listInterface?.GetGenericArguments()[0] ?? typeof(object);
    }
}
