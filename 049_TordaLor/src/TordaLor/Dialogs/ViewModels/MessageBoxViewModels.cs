using System.Collections.ObjectModel;
using System.ComponentModel;
using TordaLor.Scaffolding;

namespace TordaLor.Dialogs.ViewModels;

/// <summary>
/// A button of a message box; two buttons with the same caption are the same button.
/// </summary>
public sealed record MessageBoxElement
{
    public static readonly MessageBoxElement Yes = new() { Caption = "Yes" };
    public static readonly MessageBoxElement No = new() { Caption = "No" };

    public string Caption { get; init; }

    public override string ToString() => Caption;
}

/// <summary>
/// Content shown inside a message box.
/// </summary>
public interface IMessageBoxViewModel : INotifyPropertyChanged
{
}

/// <summary>
/// Content that closes its message box with a result of type T.
/// </summary>
public interface IMessageBoxViewModel<T> : IMessageBoxViewModel, ICloseable<T>
{
}

/// <summary>
/// The message box being shown: open until closed, with the button it was closed with.
/// </summary>
public interface IMessageBoxHost : INotifyPropertyChanged
{
    string Title { get; }

    bool IsOpen { get; }

    MessageBoxElement Result { get; }
}

public sealed class MessageBoxCommands : ObservableCollection<MessageBoxElement>
{
    public void Add(params MessageBoxElement[] elements)
    {
        foreach (var element in elements)
        {
            Add(element);
        }
    }
}

public class MessageBoxHostViewModel : DisposableReactiveObject, IMessageBoxHost
{
    private string title;
    private bool isOpen;
    private MessageBoxElement result;

    public string Title
    {
        get => title;
        set => RaiseAndSetIfChanged(ref title, value);
    }

    public bool IsOpen
    {
        get => isOpen;
        set => RaiseAndSetIfChanged(ref isOpen, value);
    }

    /// <summary>
    /// The button the box was closed with; null when closed otherwise.
    /// </summary>
    public MessageBoxElement Result
    {
        get => result;
        set => RaiseAndSetIfChanged(ref result, value);
    }

    public MessageBoxCommands AvailableCommands { get; } = new();

    public void Close()
    {
        IsOpen = false;
    }
}

/// <summary>
/// A message box around other content.
/// </summary>
public class MessageBoxHostWithContentViewModelBase : MessageBoxHostViewModel
{
    private object content;

    public object Content
    {
        get => content;
        set => RaiseAndSetIfChanged(ref content, value);
    }
}

/// <summary>
/// A message box with a text, editable unless IsReadOnly.
/// </summary>
public sealed class TextMessageBoxViewModel : MessageBoxHostViewModel
{
    private string content;
    private string contentHint;
    private bool isReadOnly;

    public string Content
    {
        get => content;
        set => RaiseAndSetIfChanged(ref content, value);
    }

    public string ContentHint
    {
        get => contentHint;
        set => RaiseAndSetIfChanged(ref contentHint, value);
    }

    public bool IsReadOnly
    {
        get => isReadOnly;
        set => RaiseAndSetIfChanged(ref isReadOnly, value);
    }
}

/// <summary>
/// Asks for a line of text; closes with the text entered.
/// </summary>
public sealed class InputMessageBoxViewModel : DisposableReactiveObject, IMessageBoxViewModel<string>
{
    private string content;
    private string contentHint;

    public string Content
    {
        get => content;
        set => RaiseAndSetIfChanged(ref content, value);
    }

    public string ContentHint
    {
        get => contentHint;
        set => RaiseAndSetIfChanged(ref contentHint, value);
    }

    public ICloseController<string> CloseController { get; set; }
}
