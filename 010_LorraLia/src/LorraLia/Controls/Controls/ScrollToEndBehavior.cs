/*
 * Behavior that attaches to an AvalonEdit TextEditor and carries a single IsEnabled flag as a
 * dependency property, so the flag can be bound or styled like any other WPF property.
 */
using ICSharpCode.AvalonEdit;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Interactivity;
using TordaLor.Wpf.Scaffolding;

namespace LorraLia.Controls.Controls;

public sealed class ScrollToEndBehavior : Behavior<TextEditor>
{
    public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
        nameof(IsEnabled), typeof(bool), typeof(ScrollToEndBehavior), new PropertyMetadata(default));

    public bool IsEnabled
    {
        get => (bool) GetValue(IsEnabledProperty);
        set => SetValue(IsEnabledProperty, value);
    }
}
