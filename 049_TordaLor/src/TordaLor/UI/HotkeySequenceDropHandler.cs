/*
 * Handles drops onto the hotkey sequence editor. When the dragged visual is a button carrying a
 * command parameter, that parameter becomes new items inserted into the editor's view model. A key
 * or mouse button becomes a press, a key-press delay and a release, placed one after another, and
 * a dragged sequence item is cloned. Any other drag falls back to the library's default drop, and
 * the insert index is first shifted past a new-item placeholder row.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop;
using TordaLor.Scaffolding;

namespace TordaLor.UI;

internal sealed class HotkeySequenceDropHandler : DefaultDropHandler
{
    private readonly HotkeySequenceEditor owner;

    public HotkeySequenceDropHandler(HotkeySequenceEditor owner)
    {
        this.owner = owner;
    }

    public override void Drop(IDropInfo dropInfo)
    {
        var dragInfoVisualSource = dropInfo.DragInfo.VisualSource as Button;
        // The property pattern both requires a Button source and binds its non-null
        // CommandParameter, so a button with a null parameter goes to base.Drop.
        if (dragInfoVisualSource is { CommandParameter: { } dragCommandParameter })
        {
            var insertIndex = CalculateInsertIndex(dropInfo);
                
            // A missing view model throws here instead of letting the drop add nothing.
            if (owner.ViewModel is not { } viewModel)
            {
                throw new InvalidOperationException($"Can't find view model on key editor: {owner.ViewModel}");
            }
            switch (dragCommandParameter)
            {
                // Example: dropping a key at index 2 puts the down event at 2, the delay at 3 and
                // the up event at 4, because insertIndex is post-incremented after each of the
                // first two inserts.
                case Key key:
                    new HotkeySequenceHotkey {Hotkey = new HotkeyGesture(key), IsDown = true}
                        .InsertTo(viewModel.Items, insertIndex++);
                    new HotkeySequenceDelay { IsKeypress = true, Delay = viewModel.DefaultKeyPressDuration }
                        .InsertTo(viewModel.Items, insertIndex++);
                    new HotkeySequenceHotkey {Hotkey = new HotkeyGesture(key), IsDown = false}
                        .InsertTo(viewModel.Items, insertIndex);
                    break;
                case MouseButton button:
                    new HotkeySequenceHotkey {Hotkey = new HotkeyGesture(button), IsDown = true}
                        .InsertTo(viewModel.Items, insertIndex++);
                    new HotkeySequenceDelay { IsKeypress = true, Delay = viewModel.DefaultKeyPressDuration }
                        .InsertTo(viewModel.Items, insertIndex++);
                    new HotkeySequenceHotkey {Hotkey = new HotkeyGesture(button), IsDown = false}
                        .InsertTo(viewModel.Items, insertIndex);
                    break;
                // The copy is inserted at the single computed index, and the dragged source item
                // stays as it was.
                case HotkeySequenceItem sourceItem:
                    (sourceItem.Clone() as HotkeySequenceItem).InsertTo(viewModel.Items, insertIndex);
                    break;
                // Parameters of any other type are ignored, so the drop adds nothing.
                default:
                    break;
            }
        }
        else
        {
            base.Drop(dropInfo);
        }
    }
        
    private static int CalculateInsertIndex(IDropInfo dropInfo)
    {
        int insertIndex = dropInfo.UnfilteredInsertIndex;
        if (dropInfo.VisualTarget is ItemsControl itemsControl)
        {
            // Adjust drop position in the case of a new item placeholder position
            if (itemsControl.Items is IEditableCollectionView collectionView)
            {
                var newItemPlaceholderPosition = collectionView.NewItemPlaceholderPosition;
                // With the placeholder at the start, index 0 becomes 1; at the end, an index equal
                // to Items.Count, such as 5, becomes 4, so the item lands before the placeholder.
                if ((newItemPlaceholderPosition == NewItemPlaceholderPosition.AtBeginning) && (insertIndex == 0))
                {
                    ++insertIndex;
                }
                else if ((newItemPlaceholderPosition == NewItemPlaceholderPosition.AtEnd) && (insertIndex == itemsControl.Items.Count))
                {
                    --insertIndex;
                }
            }
        }
        return insertIndex;
    }
}
