/*
 * Code-behind for a WPF guide control whose Title dependency property takes any object.
 */
using System.Windows;

namespace LorraLia.UI.AuraEditor.Views;

public partial class AuraEditorGuide
{
    /// <summary>
    /// Title is typed as object, so XAML can supply plain text or richer content; its default is
    /// null.
    /// </summary>
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register(nameof(Title), typeof(object), typeof(AuraEditorGuide), new PropertyMetadata(default(object)));

    public AuraEditorGuide()
    {
        InitializeComponent();
    }

    public object Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }
}
