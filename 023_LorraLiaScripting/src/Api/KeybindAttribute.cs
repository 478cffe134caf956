/*
 * Method attribute describing a keybind: hotkey text, activation type and two flags, with value
 * equality over all four settings.
 */
using System;

namespace LorraLia.Scripting.Api;

/// <summary>
/// AllowMultiple lets one method carry several keybinds; Inherited = false keeps overriding methods
/// from picking them up.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
public sealed class KeybindAttribute : Attribute
{
    public string Hotkey { get; init; }
    public bool SuppressKey { get; init; }
    public bool IgnoreModifiers { get; init; }
    public KeybindActivationType ActivationType { get; init; } = KeybindActivationType.KeyDown;

    public override string ToString()
    {
        return $"Keybind {Hotkey}, {nameof(ActivationType)}: {ActivationType}, {nameof(SuppressKey)}: {SuppressKey}, {nameof(IgnoreModifiers)}: {IgnoreModifiers}";
    }

    /// <summary>
    /// Two instances with the same four settings compare equal and hash alike, so duplicate
    /// declarations collapse in a set. Hotkey uses ordinal, case-sensitive string comparison.
    /// </summary>
    public override bool Equals(object obj)
    {
        return obj is KeybindAttribute other &&
               Hotkey == other.Hotkey &&
               SuppressKey == other.SuppressKey &&
               IgnoreModifiers == other.IgnoreModifiers &&
               ActivationType == other.ActivationType;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Hotkey, SuppressKey, IgnoreModifiers, ActivationType);
    }
}
