/*
 * Immutable record that pairs a hotkey gesture with its text form.
 */
using TordaLor.UI;

namespace LorraLia.Zenvato.Controls;

public sealed record HotkeySelectorItem
{
    public HotkeyGesture Gesture { get; init; } = default!;
    public string GestureAsString { get; init; } = default!;
}
