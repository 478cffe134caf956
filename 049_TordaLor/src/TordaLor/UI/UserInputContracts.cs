using System;
using System.ComponentModel;

namespace TordaLor.UI;

public enum UserInputBlockType
{
    None,
    All,
    Keyboard,
    Mouse,
    MouseMove,
}

/// <summary>
/// Swallows the user's keyboard and mouse input while a block is held; injected input passes.
/// </summary>
public interface IUserInputBlocker : INotifyPropertyChanged
{
    bool IsKeyboardBlockActive { get; }

    bool IsMouseBlockActive { get; }

    IDisposable Block(UserInputBlockType value);
}

/// <summary>
/// Hotkeys that pass any input filter while whitelisted.
/// </summary>
public interface IUserInputFilterConfigurator
{
    /// <summary>
    /// Whitelisted until the returned handle is disposed; whitelisting twice needs two disposals.
    /// </summary>
    IDisposable AddToWhitelist(HotkeyGesture gesture);

    bool IsInWhitelist(HotkeyGesture gesture);
}

/// <summary>
/// The editor of a hotkey sequence that a recording notification belongs to.
/// </summary>
public interface IHotkeySequenceEditorController
{
}

public interface IRandomPeriodSelector : INotifyPropertyChanged
{
    TimeSpan Minimum { get; set; }

    TimeSpan Maximum { get; }

    TimeSpan LowerValue { get; set; }

    TimeSpan UpperValue { get; }

    bool RandomizeValue { get; }

    /// <summary>
    /// LowerValue, or a random period between LowerValue and UpperValue when randomizing.
    /// </summary>
    TimeSpan GetValue();
}
