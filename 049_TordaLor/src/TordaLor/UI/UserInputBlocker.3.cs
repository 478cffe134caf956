/*
 * Swallows global keyboard and mouse hook events while any of four block latches is busy. Callers
 * get a block from Block, which rents the latch matching the requested type and returns that
 * rental. The hook handlers read IsBusy on every event and set Handled to swallow it. Down presses
 * that were swallowed are remembered by gesture in one dictionary shared by keys and mouse
 * buttons, so the matching release is swallowed too while a block is still on. Injected events and
 * events already marked handled pass through untouched.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;
using TordaLor.Services;
using PropertyBinder;
using WindowsHook;

namespace TordaLor.UI;

internal sealed class UserInputBlocker : DisposableReactiveObject, IUserInputBlocker
{
    private static readonly IFluentLog Log = typeof(UserInputBlocker).PrepareLogger();

    private readonly ISharedResourceLatch allEventsBlockLatch;
    private readonly ISharedResourceLatch keyboardEventsBlockLatch;

    /// <summary>
    /// Keyed by gesture for both mouse buttons and keys, and holds only down events that were
    /// swallowed.
    /// </summary>
    private readonly ConcurrentDictionary<HotkeyGesture, EventArgs>
        mouseButtonPressedEvents = new ConcurrentDictionary<HotkeyGesture, EventArgs>();

    private readonly ISharedResourceLatch mouseEventsBlockLatch;
    private readonly ISharedResourceLatch mouseMovesBlockLatch;

    private static readonly Binder<UserInputBlocker> Binder = new Binder<UserInputBlocker>();

    private bool isKeyboardBlockActive;
    private bool isMouseBlockActive;

    public bool IsKeyboardBlockActive
    {
        get => isKeyboardBlockActive;
        private set => RaiseAndSetIfChanged(ref isKeyboardBlockActive, value);
    }

    public bool IsMouseBlockActive
    {
        get => isMouseBlockActive;
        private set => RaiseAndSetIfChanged(ref isMouseBlockActive, value);
    }

    /// <summary>
    /// Returns the latch rental itself, so the caller decides how long the block lasts. None rents
    /// nothing and gets an empty disposable, and any other unlisted value throws.
    /// </summary>
    public IDisposable Block(UserInputBlockType blockType)
    {
        if (blockType == UserInputBlockType.None)
        {
            return Disposable.Empty;
        }

        ISharedResourceLatch latch;
        switch (blockType)
        {
            case UserInputBlockType.All:
                latch = allEventsBlockLatch;
                break;
            case UserInputBlockType.Keyboard:
                latch = keyboardEventsBlockLatch;
                break;
            case UserInputBlockType.Mouse:
                latch = mouseEventsBlockLatch;
                break;
            case UserInputBlockType.MouseMove:
                latch = mouseMovesBlockLatch;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(blockType), blockType, $"Unsupported block event type: {blockType}");
        }

        return latch.Rent();
    }

    private void HandleMouseInput(MouseEventExtArgs mouseArg)
    {
        if (mouseArg.IsInjected || mouseArg.Handled)
        {
            return;
        }

        var mouseGesture = mouseArg.ToGesture();
        // The All and Mouse latches block buttons and scrolling, while moves are also blocked by
        // the MouseMove latch on its own.
        var isBlocked = allEventsBlockLatch.IsBusy || mouseEventsBlockLatch.IsBusy;
        var isMoveBlocked = isBlocked || mouseMovesBlockLatch.IsBusy;

        if (mouseArg.IsMouseButtonUp)
        {
            // A release is swallowed only if its press was swallowed and a block is still on. If
            // the block ended in between, the release passes, but the entry is still removed.
            if (mouseButtonPressedEvents.TryRemove(mouseGesture, out _) && isBlocked)
            {
                Log.Debug(() => "Block mouse key up event");
                mouseArg.Handled = true;
            }

            return;
        }

        if (!mouseArg.IsMouseButtonDown)
        {
            // With no button change, a zero Delta means a move and a nonzero Delta means a wheel
            // scroll.
            if (mouseArg.Delta == 0)
            {
                if (isMoveBlocked)
                {
                    Log.Debug(() => "Block mouse move");
                    mouseArg.Handled = true;
                }

                return;
            }

            if (isBlocked)
            {
                Log.Debug(() => "Block mouse scroll");
                mouseArg.Handled = true;
            }

            return;

        }
        if (!isBlocked)
        {
            return;
        }

        // Recorded so the later button-up for the same gesture is swallowed as well.
        mouseButtonPressedEvents[mouseGesture] = mouseArg;
        Log.Debug(() => "Block mouse key down event");
        mouseArg.Handled = true;
    }

    private void HandleKeyboardInput(KeyEventArgsExt keyArg)
    {
        if (keyArg.IsInjected ||  keyArg.Handled)
        {
            return;
        }

        var keyGesture = keyArg.ToGesture();
        // Only the All and Keyboard latches apply to keys. The Mouse and MouseMove latches never
        // block keyboard input.
        var isBlocked = allEventsBlockLatch.IsBusy || keyboardEventsBlockLatch.IsBusy;

        EventArgs pressedEvent;
        if (keyArg.IsKeyDown)
        {
            if (!isBlocked)
            {
                return;
            }

            // After recording the press, control falls through to the swallow at the end.
            mouseButtonPressedEvents[keyGesture] = keyArg;
        }
        else if (keyArg.IsKeyUp)
        {
            if (mouseButtonPressedEvents.TryRemove(keyGesture, out pressedEvent) && isBlocked)
            {
                Log.Debug(() => "Blocking key");
                keyArg.Handled = true;
            }

            return;
        }
        else if (!isBlocked)
        {
            return;
        }
                    
        // Reached for blocked key downs and for blocked events that are neither down nor up.
        Log.Debug(() => "Blocking key");
        keyArg.Handled = true;
    }
}
