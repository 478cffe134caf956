/*
 * Suppresses real keyboard and mouse input while any block is held. Block rents a latch for the
 * requested block type, and disposing the rental releases it. The key and mouse handlers check
 * those latches and mark events Handled so they go no further. When a down event is swallowed, its
 * gesture is recorded so the matching up event can be swallowed too. An up event with no recorded
 * down is delivered.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Forms;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using PropertyBinder;
using Key = System.Windows.Forms.Keys;
using TordaLor.Services;
using WindowsHook;

namespace TordaLor.UI;

internal sealed class UserInputBlocker : DisposableReactiveObject, IUserInputBlocker
{
    private static readonly IFluentLog Log = typeof(UserInputBlocker).PrepareLogger();

    /// <summary>
    /// One latch per block type. All covers both devices. Mouse covers buttons, wheel and movement.
    /// MouseMove covers movement only. Keyboard covers keys.
    /// </summary>
    private readonly ISharedResourceLatch BlockAllLatch;
    private readonly ISharedResourceLatch BlockKeyboardLatch;
    private readonly ISharedResourceLatch BlockMouseLatch;
    private readonly ISharedResourceLatch BlockMouseMoveLatch;
    /// <summary>
    /// Holds the gestures whose down event was swallowed, so the paired up can be found. A repeated
    /// down of the same gesture overwrites its one entry.
    /// </summary>
    private readonly ConcurrentDictionary<HotkeyGesture, System.EventArgs> EventAwaitingQueue = new();

    private bool isKeyboardBlockActive;
    private bool isMouseBlockActive;

    private static readonly Binder<UserInputBlocker> Binder = new Binder<UserInputBlocker>();

    public bool IsKeyboardBlockActive => isKeyboardBlockActive;

    public bool IsMouseBlockActive => isMouseBlockActive;

    /// <summary>
    /// None gets a no-op disposable, and any value outside the enum throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public IDisposable Block(UserInputBlockType type)
    {
        if (type == UserInputBlockType.None)
        {
            return Disposable.Empty;
        }

        ISharedResourceLatch latch;
        switch (type)
        {
            case UserInputBlockType.All:
                latch = BlockAllLatch;
                break;
            case UserInputBlockType.Keyboard:
                latch = BlockKeyboardLatch;
                break;
            case UserInputBlockType.Mouse:
                latch = BlockMouseLatch;
                break;
            case UserInputBlockType.MouseMove:
                latch = BlockMouseMoveLatch;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, $"Invalid UserInputBlockType = {type}");
        }

        return latch.Rent();
    }

    private void HandleMouseEvent(MouseEventExtArgs mouseEvent)
    {
        // Injected input and events that another handler has already consumed pass through
        // untouched.
        if (mouseEvent.IsInjected || mouseEvent.Handled)
        {
            return;
        }

        var gesture = ((MouseEventArgs)mouseEvent).ToGesture();
        // Buttons and the wheel obey only All or Mouse, while movement is also stopped by
        // MouseMove. A MouseMove block therefore leaves clicks working.
        var currentMouseBlockActive = BlockAllLatch.IsBusy || BlockMouseLatch.IsBusy;
        var mouseMoveBlockActive = BlockAllLatch.IsBusy || BlockMouseLatch.IsBusy || BlockMouseMoveLatch.IsBusy;
        if (mouseEvent.IsMouseButtonUp)
        {
            // The entry is removed before the latch check. An up is swallowed only when its down
            // was swallowed and a block still holds. If the block is released between press and
            // release, the up reaches the target.
            if (EventAwaitingQueue.TryRemove(gesture, out var _) && currentMouseBlockActive)
            {
                Log.Debug(() => $"Resuming execution of ButtonUp event {mouseEvent}");
                mouseEvent.Handled = true;
            }
        }
        else if (mouseEvent.IsMouseButtonDown)
        {
            if (currentMouseBlockActive)
            {
                // Remembering the gesture lets the later button-up be swallowed as well, so the
                // target never sees a release without its press.
                EventAwaitingQueue[gesture] = mouseEvent;
                Log.Debug(() => $"Blocking ButtonDown event {mouseEvent}");
                mouseEvent.Handled = true;
            }
        }
        else if (((MouseEventArgs)mouseEvent).Delta != 0)
        {
            if (currentMouseBlockActive)
            {
                Log.Debug(() => $"Blocking WheelScroll event {mouseEvent}");
                mouseEvent.Handled = true;
            }
        }
        else
        {
            if (mouseMoveBlockActive)
            {
                Log.Debug(() => $"Blocking MouseMove event {mouseEvent}");
                mouseEvent.Handled = true;
            }
        }
    }

    private void HandleKeyEvent(KeyEventArgsExt keyEvent)
    {
        if (keyEvent.IsInjected || ((KeyEventArgs)keyEvent).Handled)
        {
            return;
        }

        var gesture = ((KeyEventArgs)keyEvent).ToGesture();
        // Keyboard events obey only the All and Keyboard latches. The mouse latches play no part
        // here.
        var currentMouseBlockActive = BlockAllLatch.IsBusy || BlockKeyboardLatch.IsBusy;
        if (keyEvent.IsKeyDown)
        {
            if (currentMouseBlockActive)
            {
                // The key-up of this gesture will be swallowed too, unless the block ends first.
                EventAwaitingQueue[gesture] = keyEvent;
                Log.Debug(() => $"Blocking KeyDown event {keyEvent}");
                ((KeyEventArgs)keyEvent).Handled = true;
            }
        }
        else if (keyEvent.IsKeyUp)
        {
            if (EventAwaitingQueue.TryRemove(gesture, out var _) && currentMouseBlockActive)
            {
                Log.Debug(() => $"Resuming execution of Keyboard event {keyEvent}");
                ((KeyEventArgs)keyEvent).Handled = true;
            }
        }
        else if (currentMouseBlockActive)
        {
            Log.Debug(() => $"Blocking Keyboard event {keyEvent}");
            ((KeyEventArgs)keyEvent).Handled = true;
        }
    }
}
