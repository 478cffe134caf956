/*
 * Hotkey trigger contract with the gesture, its mode, and a hotkey set, plus flags for key
 * suppression, modifiers and application keys, and rules for linked auras.
 */
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using TordaLor.UI;

namespace LorraLia.DefaultAuras.Triggers.HotkeyIsActive;

public interface IHotkeyIsActiveTrigger : IAuraTrigger
{
    HotkeyGesture Hotkey { get; set; }
    HotkeyMode HotkeyMode { get; set; }
    bool SuppressKey { get; set; }
    bool IgnoreModifiers { get; set; }
    bool HandleApplicationKeys { get; set; }
    IAuraListStateEvaluator LinkedAuras { get; }
    bool LinkIsActive { get; }
    HotkeySet HotkeySet { get; set; }
    bool HasModifiersInHotkey { get; }
    /// <summary>
    /// Nullable, so null is a third state besides true and false.
    /// </summary>
    bool? TriggerValue { get; set; }
    bool ResetKeysIfLinkIsNotActive { get; set; }
    bool IgnoreLinkIfHotkeyIsActive { get; set; }
}
