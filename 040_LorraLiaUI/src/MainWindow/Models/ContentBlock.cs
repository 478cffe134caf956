using System.Windows;
using LorraLia.Shared;
using TordaLor.Scaffolding;

namespace LorraLia.UI.MainWindow.Models;

/// <summary>
/// A block of a main-window area: its content (a view model, shown with the view the view repository holds for it
/// under DataTemplateKey) and its name, the content's own where it has one.
/// </summary>
public sealed class ContentBlock : DisposableReactiveObject, IContentBlock
{
    public ContentBlock(object content, object dataTemplateKey = null)
    {
        Content = content;
        DataTemplateKey = dataTemplateKey;
    }

    public object Content { get; }

    public object DataTemplateKey { get; }

    public string Name => Content is IHasName hasName ? hasName.Name : Content?.GetType().Name;

    public bool IsSelected { get; set; }

    /// <summary>
    /// Blocks are shown through the Blazor views, not through WPF templates.
    /// </summary>
    public DataTemplate ContentTemplate => null;
}
