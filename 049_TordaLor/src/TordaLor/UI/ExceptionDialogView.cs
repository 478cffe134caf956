using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TordaLor.UI;

/// <summary>
/// The crash report window over an <see cref="ExceptionDialogViewModel"/>: the exception, the
/// files to attach, a comment and the save, send and close buttons.
/// </summary>
internal sealed class ExceptionDialogView : Window
{
    public ExceptionDialogView()
    {
        Width = 720;
        Height = 520;
        SetBinding(TitleProperty, new Binding(nameof(ExceptionDialogViewModel.Title)));

        var exceptionText = new TextBox { IsReadOnly = true, TextWrapping = TextWrapping.Wrap, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Height = 160 };
        exceptionText.SetBinding(TextBox.TextProperty, new Binding("Config.Exception") { Mode = BindingMode.OneWay });

        var attachments = new ListBox { Height = 160 };
        attachments.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(ExceptionDialogViewModel.Attachments)));
        var itemTemplate = new DataTemplate();
        var checkBox = new FrameworkElementFactory(typeof(CheckBox));
        checkBox.SetBinding(ToggleButtonIsCheckedProperty, new Binding(nameof(ExceptionDialogSelectableItem.IsChecked)));
        checkBox.SetBinding(ContentControl.ContentProperty, new Binding("Item.Description"));
        itemTemplate.VisualTree = checkBox;
        attachments.ItemTemplate = itemTemplate;

        var comment = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Height = 60 };
        comment.SetBinding(TextBox.TextProperty, new Binding(nameof(ExceptionDialogViewModel.Comment)) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

        var status = new TextBlock();
        status.SetBinding(TextBlock.TextProperty, new Binding(nameof(ExceptionDialogViewModel.Status)));

        var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        buttons.Children.Add(CreateButton("Save report...", nameof(ExceptionDialogViewModel.SaveReportCommand)));
        buttons.Children.Add(CreateButton("Send report", nameof(ExceptionDialogViewModel.SendReportCommand)));
        buttons.Children.Add(CreateButton("Close", nameof(ExceptionDialogViewModel.CloseCommand)));

        var root = new StackPanel { Margin = new Thickness(8) };
        root.Children.Add(exceptionText);
        root.Children.Add(attachments);
        root.Children.Add(comment);
        root.Children.Add(status);
        root.Children.Add(buttons);
        Content = root;
    }

    private static readonly DependencyProperty ToggleButtonIsCheckedProperty = System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty;

    private static Button CreateButton(string caption, string commandPath)
    {
        var button = new Button { Content = caption, Margin = new Thickness(4), Padding = new Thickness(8, 2, 8, 2) };
        button.SetBinding(System.Windows.Controls.Primitives.ButtonBase.CommandProperty, new Binding(commandPath));
        return button;
    }
}
