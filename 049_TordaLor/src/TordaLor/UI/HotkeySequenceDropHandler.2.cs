/*
 * Turns drops on the hotkey sequence editor into new sequence items. A dragged button whose
 * command parameter is a key or mouse button becomes a press, a keypress delay and a release. A
 * button carrying an existing sequence item inserts a copy of it. Any other drop falls through to
 * the library's default drop behaviour.
 */
namespace TordaLor.UI;

using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop;
using TordaLor.Scaffolding;

internal sealed class HotkeySequenceDropHandler : GongSolutions.Wpf.DragDrop.DefaultDropHandler
{
    private readonly HotkeySequenceEditor owner;

    public HotkeySequenceDropHandler(HotkeySequenceEditor owner)
    {
        this.owner = owner;
    }

    public override void Drop(IDropInfo dropInfo)
    {
        var source = dropInfo.DragInfo.VisualSource as Button;

        // The loop body runs at most once: every path returns, throws or breaks, so a break sends
        // drops without a command parameter to the default handling.
        while (source != null)
        {
            var commandParameter = source.CommandParameter;
            if (commandParameter == null)
            {
                break;
            }

            var insertIndex = GetUnfilteredInsertIndex(dropInfo);

            if (owner.ViewModel is not { } viewModel)
            {
                throw new InvalidOperationException($"unknown source {owner.ViewModel}");
            }
            
            switch (commandParameter)
            {
                case Key key:
                    // Post-increment places the three entries one after another. A drop at index 2
                    // puts the press at 2, the delay at 3 and the release at 4.
                    new HotkeySequenceHotkey { Hotkey = new HotkeyGesture(key), IsDown = true}.InsertTo(viewModel.Items, insertIndex++);
                    new HotkeySequenceDelay { IsKeypress = true, Delay = viewModel.DefaultKeyPressDuration }.InsertTo(viewModel.Items, insertIndex++);
                    new HotkeySequenceHotkey { Hotkey = new HotkeyGesture(key), IsDown = false}.InsertTo(viewModel.Items, insertIndex);
                    return;
                case MouseButton button:
                    new HotkeySequenceHotkey { Hotkey = new HotkeyGesture(button), IsDown = true}.InsertTo(viewModel.Items, insertIndex++);
                    new HotkeySequenceDelay { IsKeypress = true, Delay = viewModel.DefaultKeyPressDuration }.InsertTo(viewModel.Items, insertIndex++);
                    new HotkeySequenceHotkey { Hotkey = new HotkeyGesture(button), IsDown = false}.InsertTo(viewModel.Items, insertIndex);
                    return;
                case HotkeySequenceItem sequenceItem:
                    (sequenceItem.Clone() as HotkeySequenceItem).InsertTo(viewModel.Items, insertIndex);
                    return;
                // Other parameter types are consumed here, so nothing is inserted and the default
                // drop is not run.
                default:
                    return;
            }
        }

        base.Drop(dropInfo);
    }

    /// <summary>
    /// Moves the drop index off the editable view's new-item placeholder. With the placeholder at
    /// the beginning, index 0 becomes 1. With it at the end, an index equal to Items.Count is
    /// reduced by one.
    /// </summary>
    private static int GetUnfilteredInsertIndex(IDropInfo dropInfo)
    {
        var insertIndex = dropInfo.UnfilteredInsertIndex;
        if (dropInfo.VisualTarget is ItemsControl itemsControl && itemsControl.Items is IEditableCollectionView editableItems)
        {
            var placeholderPosition = editableItems.NewItemPlaceholderPosition;
            if (placeholderPosition == NewItemPlaceholderPosition.AtBeginning)
            {
                if (insertIndex == 0)
                {
                    insertIndex++;
                }
            }
            else if (placeholderPosition == NewItemPlaceholderPosition.AtEnd && insertIndex == itemsControl.Items.Count)
            {
                insertIndex--;
            }
        }

        return insertIndex;
    }
}
