using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Markup;
using System.Windows.Threading;
using ReactiveUI;

namespace TordaLor.Scaffolding.WPF;

internal sealed class Pair<TItem1, TItem2> : ReactiveObject
{
    private TItem1 item1;
    private TItem2 item2;
 
    public TItem1 Item1
    {
        get => item1;
        set => this.RaiseAndSetIfChanged(ref item1, value);
    }
 
    public TItem2 Item2
    {
        get => item2;
        set => this.RaiseAndSetIfChanged(ref item2, value);
    }
}

/// <summary>
/// Setters is the XAML content property, so Setter elements can be written straight inside the
/// action.
/// </summary>
[ContentProperty("Setters")]
internal sealed class SetterTriggerAction : TriggerAction<FrameworkElement>
{
    private readonly SetterBaseCollection setters = new();

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public SetterBaseCollection Setters
    {
        get
        {
            VerifyAccess();
            return setters;
        }
    }

    /// <summary>
    /// Each Setter is applied in order. Setters with no TargetName affect the associated element
    /// itself.
    /// </summary>
    protected override void Invoke(object o)
    {
        foreach (var setter in Setters)
        {
            // Any other SetterBase, an EventSetter for instance, cannot be applied here and
            // throws.
            if (setter is not Setter s)
            {
                throw new NotSupportedException(string.Format("Only Setter is supported, got {0}", setter));
            }

            // When the name is not found, or does not resolve to a DependencyObject, that setter
            // is skipped without an error.
            var element = string.IsNullOrEmpty(s.TargetName) ? AssociatedObject : AssociatedObject.FindName(s.TargetName) as DependencyObject;
            element?.SetValue(s.Property, s.Value);
        }
    }
}
