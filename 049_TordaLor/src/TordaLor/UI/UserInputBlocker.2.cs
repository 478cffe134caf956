/*
 * Lets callers suppress keyboard and mouse input for as long as they hold a block. Block maps a
 * block kind to one of four latches and returns the rental from that latch. The two handlers check
 * the latches on each event and set Handled on any event that falls under an active block. They
 * skip events that are already handled or injected. A press that is suppressed is recorded by
 * gesture, and its release is suppressed only if that press was recorded and the block is still
 * on.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using TordaLor.Native;
using TordaLor.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using WindowsHook;
using PropertyBinder;

namespace TordaLor.UI;

internal sealed class UserInputBlocker : DisposableReactiveObject, IUserInputBlocker
{
    private static readonly IFluentLog Log = typeof(UserInputBlocker).PrepareLogger();
    
    private readonly ISharedResourceLatch blockAllInput;
    private readonly ISharedResourceLatch keyboardBlock;
    private readonly ISharedResourceLatch mouseBlock;
    private readonly ISharedResourceLatch mouseMoveBlock;

    /// <summary>
    /// Holds one entry per suppressed press gesture. A repeated press overwrites the same entry,
    /// and one release removes it.
    /// </summary>
    private readonly ConcurrentDictionary<HotkeyGesture, EventArgs> hotKeysCancellationMap
        = new();

    private static readonly Binder<UserInputBlocker> PropertyBinder = new();

    private bool isKeyboardBlockActive;
    private bool isMouseBlockActive;

    public bool IsKeyboardBlockActive
    {
        get => isKeyboardBlockActive;
        private set
        {
            // Skipping equal values keeps PropertyChanged from firing when nothing changed.
            if (isKeyboardBlockActive == value)
            {
                return;
            }

            isKeyboardBlockActive = value;
            RaisePropertyChanged();
        }
    }

    public bool IsMouseBlockActive => isMouseBlockActive;

    public IDisposable Block(UserInputBlockType value)
    {
        // None rents no latch, and the empty disposable it returns does nothing when disposed.
        if (value == UserInputBlockType.None)
        {
            return Disposable.Empty;
        }

        var latch = value switch
        {
            UserInputBlockType.All => blockAllInput,
            UserInputBlockType.Keyboard => keyboardBlock,
            UserInputBlockType.Mouse => mouseBlock,
            UserInputBlockType.MouseMove => mouseMoveBlock,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, $"Invalid type {value}"),
        };
        // The caller disposes this rental to give up its hold on the latch.
        return latch.Rent();
    }

    private void HandleMouseEvent(MouseEventExtArgs eventData)
    {
        // Input that is injected or already handled is left untouched.
        if (eventData.Handled || eventData.IsInjected)
        {
            return;
        }
        
        var hotkey = eventData.ToGesture();

        var mouseFreeze = blockAllInput.IsBusy || mouseBlock.IsBusy;
        // A MouseMove block only stops movement, while All or Mouse also stop clicks and the
        // wheel.
        var mouseMoveFreeze = blockAllInput.IsBusy || mouseBlock.IsBusy || mouseMoveBlock.IsBusy;
        
        if (eventData.IsMouseButtonUp)
        {
            // TryRemove runs first, so the entry is cleared even when the block has already ended.
            // For example, if a press is blocked and the block is then released, the later
            // button-up passes through.
            if (!hotKeysCancellationMap.TryRemove(hotkey, out _) || !mouseFreeze)
            {
                return;
            }
            Log.Debug(() => $"Blocking mouse button UP {eventData}");
            eventData.Handled = true;
            return;
        }

        if (eventData.IsMouseButtonDown)
        {
            if (!mouseFreeze)
            {
                return;
            }
            
            hotKeysCancellationMap[hotkey] = eventData;
            Log.Debug(() => $"Blocking mouse button DOWN {eventData}");
            eventData.Handled = true;
            return;
        }

        // scroll here, we may block it, but not register in the cancellation MAP
        if (eventData.Delta != 0)
        {
            // Wheel events have no release, so they are blocked without a map entry.
            if (!mouseFreeze)
            {
                return;
            }
            Log.Debug(() => $"Blocking mouse WHEEL {eventData}");
            eventData.Handled = true;
            return;
        }
        
        // Anything else, such as movement, is blocked by the wider move freeze.
        if (mouseMoveFreeze)
        {
            Log.Debug(() => $"Blocking mouse event {eventData}");
            eventData.Handled = true;
        }
    }

    private void HandleKeyboardEvent(KeyEventArgsExt eventData)
    {
        if (eventData.Handled || eventData.IsInjected)
        {
            return;
        }
        var hotkey = eventData.ToGesture();
        var keyboardFreeze = blockAllInput.IsBusy || keyboardBlock.IsBusy;
        
        if (eventData.IsKeyDown)
        {
            if (!keyboardFreeze)
            {
                return;
            }
            hotKeysCancellationMap[hotkey] = eventData;
            Log.Debug(() => $"Blocking keyboard DOWN {eventData}");
            eventData.Handled = true;
            return;
        }
        else if (eventData.IsKeyUp)
        {
            // As with mouse buttons, a key-up is only swallowed if its key-down was.
            if (!hotKeysCancellationMap.TryRemove(hotkey, out _) || !keyboardFreeze)
            {
                return;
            }
            Log.Debug(() => $"Blocking keyboard UP {eventData}");
            eventData.Handled = true;
            return;
        }
        
        // Keyboard events that are neither key-down nor key-up are blocked whenever the keyboard
        // freeze is on.
        if (keyboardFreeze)
        {
            Log.Debug(() => $"Blocking keyboard event {eventData}");
            eventData.Handled = true;
        }
    }
}
