/*
 * Shows modal message boxes by creating view models from injected factories, filling in title,
 * content and buttons, and passing them to OpenHost. OpenHost publishes the box through
 * MessageBox, sets IsOpen, waits until IsOpen turns false, then restores whatever box was shown
 * before, so a nested dialog hands control back to the outer one. Button dialogs read the host's
 * Result after closing; typed dialogs give the content a close controller and return its captured
 * result. Each created view model is disposed when its method returns.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using TordaLor.Dialogs.ViewModels;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.UI;
using ReactiveUI;

namespace TordaLor.Dialogs.Services;

internal sealed class MessageBoxService : DisposableReactiveObject, IMessageBoxService
{
    private static readonly IFluentLog Log = typeof(MessageBoxService).PrepareLogger();
    private readonly IFactory<InputMessageBoxViewModel> inputMessageBoxViewModelFactory;
    private readonly IFactory<TextMessageBoxViewModel> textMessageBoxViewModelFactory;
    private readonly IFactory<MessageBoxHostWithContentViewModelBase> messageBoxHostWithContentViewModelFactory;

    /// <summary>
    /// Holds the box currently on screen, null when none is open; OpenHost swaps it in and restores
    /// the previous value afterwards.
    /// </summary>
    private IMessageBoxHost messageBox;

    public MessageBoxService(
        IFactory<InputMessageBoxViewModel> inputMessageBoxViewModelFactory,
        IFactory<TextMessageBoxViewModel> textMessageBoxViewModelFactory,
        IFactory<MessageBoxHostWithContentViewModelBase> messageBoxHostWithContentViewModelFactory)
    {
        this.inputMessageBoxViewModelFactory = inputMessageBoxViewModelFactory;
        this.textMessageBoxViewModelFactory = textMessageBoxViewModelFactory;
        this.messageBoxHostWithContentViewModelFactory = messageBoxHostWithContentViewModelFactory;
    }

    public IMessageBoxHost MessageBox
    {
        get => messageBox;
        private set => messageBox = value;
    }

    public async Task<MessageBoxElement> ShowDialog(string title, IMessageBoxViewModel content, params MessageBoxElement[] buttons)
    {
        Log.Debug(() => $@"Showing message box - {new {title, content, buttons}}");
        using var newMessageBox = messageBoxHostWithContentViewModelFactory.Create();
        newMessageBox.Content = content;
        newMessageBox.Title = title;
        // Clearing first means only the passed buttons are offered; an empty buttons array leaves
        // the box with none.
        newMessageBox.AvailableCommands.Clear();
        newMessageBox.AvailableCommands.Add(buttons);

        var result = await ShowHost(newMessageBox);
        return result;
    }

    public async Task<bool> InputDialog(string title, string content)
    {
        Log.Info($"User input dialog - {new {title, content}}");
        var result = await ShowMessageBox(
            title,
            content,
            string.Empty,
            true,
            MessageBoxElement.Yes,
            MessageBoxElement.No);
        Log.Info($"User input result - {new {title, result.Item1}}");
        // Only Yes yields true; No or any other returned element gives false.
        return result.Item1 == MessageBoxElement.Yes;
    }

    public async Task<(MessageBoxElement pressedButton, string value)> ShowMessageBox(
        string title,
        string content,
        string contentHint,
        bool isReadOnly,
        params MessageBoxElement[] buttons)
    {
        Log.Debug(() => $@"Showing text message box - {new {title, content, contentHint, isReadOnly, buttons}}");
        using var newMessageBox = textMessageBoxViewModelFactory.Create();
        newMessageBox.Content = content;
        newMessageBox.Title = title;
        newMessageBox.ContentHint = contentHint;
        newMessageBox.IsReadOnly = isReadOnly;
        newMessageBox.AvailableCommands.Clear();
        newMessageBox.AvailableCommands.Add(buttons);

        var result = await ShowHost(newMessageBox);

        // Content is read here, before the using disposes the view model, so an editable box
        // returns the text as left by the user.
        return (result, value: newMessageBox.Content);
    }

    public async Task<string> InputDialog(string title, string content, string contentHint)
    {
        using var dialog = inputMessageBoxViewModelFactory.Create();
        dialog.Content = content;
        dialog.ContentHint = contentHint;
        var result = await ShowDialog<string>(title, dialog);
        return result;
    }

    public async Task<T> ShowDialog<T>(string title, IMessageBoxViewModel<T> content)
    {
        Log.Debug(() => $@"Showing dialog - {new {title, content}}");
        using var dialog = messageBoxHostWithContentViewModelFactory.Create();
        dialog.Content = content;
        // dds is read after the host closes; the forwarding controller combines it with a
        // controller whose callback closes the host, so the content can end the wait in OpenHost.
        var dds = new CapturingCloseController<T>();
        var ddds = new ForwardingCloseController<T>(dds, new CloseController<T>(_ => dialog.Close()));
        // Assigned before OpenHost so the controller is in place while the dialog is open.
        content.CloseController = ddds;
        dialog.Title = title;
        await OpenHost(dialog);
        return dds.Result;
    }

    private async Task<MessageBoxElement> ShowHost(MessageBoxHostViewModel newMessageBox)
    {
        await OpenHost(newMessageBox);
        return newMessageBox.Result;
    }

    private async Task OpenHost(MessageBoxHostViewModel newMessageBox)
    {
        var previousMessageBox = MessageBox;
        // An already open box only triggers a warning; the new box replaces it and the old one is
        // put back in the finally block.
        if (previousMessageBox != null)
        {
            Log.Warn($@"MessageBox is not null while openening new instance - {newMessageBox}");
        }

        try
        {
            MessageBox = newMessageBox;
            newMessageBox.IsOpen = true;
            // WhenAnyValue first emits the current value, true as just set, which the filter
            // drops; Take(1) completes on the first false, so the await ends when the box closes.
            await newMessageBox.WhenAnyValue(x => x.IsOpen).Where(x => !x).Take(1);
        }
        finally
        {
            // Runs on exceptions as well, so a failed wait does not leave MessageBox pointing at
            // this box.
            MessageBox = previousMessageBox;
        }
    }
}
