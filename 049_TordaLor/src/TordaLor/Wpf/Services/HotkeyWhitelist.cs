/*
 * Keeps a reference-counted set of hotkey gestures. Each AddToWhitelist call raises the gesture's
 * count and returns a handle. Disposing that handle lowers the count and removes the entry when it
 * reaches zero. IsInWhitelist only checks whether an entry is present.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.UI;

namespace TordaLor.Wpf.Services;

internal sealed class HotkeyWhitelist : IUserInputFilterConfigurator
{
    private static readonly IFluentLog Log = typeof(HotkeyWhitelist).PrepareLogger();

    /// <summary>
    /// Maps each gesture to the number of handles from AddToWhitelist that have not yet been
    /// disposed.
    /// </summary>
    private readonly ConcurrentDictionary<HotkeyGesture, int> whitelist = new();

    public IDisposable AddToWhitelist(HotkeyGesture gesture)
    {
        if (gesture == null)
        {
            throw new ArgumentNullException(nameof(gesture));
        }

        // The outer lock makes the add and the read-then-write in the dispose step atomic with
        // respect to each other, which the dictionary alone would not.
        lock (whitelist)
        {
            whitelist.AddOrUpdate(gesture, key => {
                Log.Debug($"New gesture in whitelist: {gesture}");
                return 1;
            }, (key, count) => {
                Log.Debug($"Incrementing usage count for whitelisted gesture: {gesture} {count} -> {count + 1}");
                return count + 1;
            });
        }

        // Disposing the same handle twice decrements twice. For example, with two adds (count 2),
        // one handle disposed twice removes the entry, and the other handle's later dispose then
        // throws because the gesture is missing.
        return Disposable.Create(() => {
            lock (whitelist)
            {
                if (!whitelist.TryGetValue(gesture, out var count))
                {
                    throw new ApplicationException($"Couldn't find {gesture} in whitelist. This means internal app error");
                }

                // A count of 1 means this is the last holder, so the entry is removed instead of
                // being stored as 0. A count below 1 is treated as corrupted state.
                if (count <= 1)
                {
                    if (count < 1)
                    {
                        throw new ApplicationException($"Invalid usage count of {gesture} in whitelist: {count}. This means internal app error");
                    }

                    Log.Debug($"Removing gesture from whitelist: {gesture}");
                    if (!whitelist.TryRemove(gesture, out var removedItem))
                    {
                        throw new ApplicationException($"Couldn't find {gesture} in whitelist. This means internal app error");
                    }
                }
                else
                {
                    Log.Debug($"Decreasing usage count for whitelisted gesture: {gesture}, {count} -> {count - 1}");
                    whitelist[gesture] = count - 1;
                }
            }
        });
    }

    public bool IsInWhitelist(HotkeyGesture gesture)
    {
        // Reads without the lock, so the result reflects the state either before or after any add
        // or dispose running at the same time.
        return whitelist.TryGetValue(gesture, out var _);
    }
}
