/*
 * Shows modal message boxes one at a time by publishing the open view model through the observable
 * MessageBox property. The public methods build a view model from a factory, fill in its title,
 * content and commands, and pass it to the private ShowMessageBox. That method opens the view
 * model, waits until IsOpen turns false, reads Result, then clears MessageBox and disposes the
 * view model. A call made while another box is open throws NotSupportedException.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using TordaLor.Dialogs.ViewModels;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using DynamicData;
using ReactiveUI;

namespace TordaLor.Dialogs.Services
{
    internal sealed class MessageBoxService : DisposableReactiveObject, IMessageBoxService
    {
        private readonly IFactory<TextMessageBoxViewModel> messageBoxViewModelFactory;
        private readonly IFactory<MessageBoxWithContentViewModelBase> messageBoxWithContentViewModelFactory;
        private static readonly IFluentLog Log = typeof(MessageBoxService).PrepareLogger();

        private IMessageBoxViewModel messageBox;

        public MessageBoxService(
            IFactory<TextMessageBoxViewModel> messageBoxViewModelFactory,
            IFactory<MessageBoxWithContentViewModelBase> messageBoxWithContentViewModelFactory)
        {
            this.messageBoxViewModelFactory = messageBoxViewModelFactory;
            this.messageBoxWithContentViewModelFactory = messageBoxWithContentViewModelFactory;
        }

        public IMessageBoxViewModel MessageBox
        {
            get => messageBox;
            // Raising change notification lets bound views see the dialog appear when it is set
            // and vanish when it is cleared.
            private set => RaiseAndSetIfChanged(ref messageBox, value);
        }

        public async Task<MessageBoxElement> ShowDialog(string title, object content, params MessageBoxElement[] commands)
        {
            Log.Debug($"Show input dialog, options: {new { title, content, commands }}");
            
            using var viewModel = messageBoxWithContentViewModelFactory.Create();
            viewModel.Content = content;
            viewModel.Title = title;
            
            // The list is cleared first so the dialog offers exactly the passed commands.
            viewModel.AvailableCommands.Clear();
            viewModel.AvailableCommands.Add(commands);

            return await ShowMessageBox(viewModel);
        }

        public async Task<bool> ShowConfirmation(string title, string question)
        {
            var (result, _) = await ShowMessageBox(title, question, string.Empty, false, MessageBoxElement.Yes, MessageBoxElement.No);
            // The answer is true only for Yes, so No or any other result gives false.
            return result == MessageBoxElement.Yes;
        }

        public async Task<(MessageBoxElement UserChoice, string ResultText)> ShowMessageBox(string title, string content, string contentHint, bool isReadonly, params MessageBoxElement[] commands)
        {
            Log.Debug($"Show input dialog, options: {new { title, content, contentHint, isReadonly, commands }}");
            using var viewModel = messageBoxViewModelFactory.Create();
            viewModel.Content = content;
            viewModel.ContentHint = contentHint;
            viewModel.Title = title;
            viewModel.IsReadOnly = isReadonly;
            viewModel.AvailableCommands.Clear();
            viewModel.AvailableCommands.Add(commands);
            
            // Content is read after the dialog closes, so when the box is editable it holds the
            // user's text.
            return (await ShowMessageBox(viewModel), viewModel.Content);
        }

        private async Task<MessageBoxElement> ShowMessageBox(IMessageBoxViewModel viewModel)
        {
            if (messageBox != null)
            {
                Log.Warn($"Another dialog is active, skipping dialog - {new { messageBox.Title }}");
                throw new NotSupportedException("Another Dialog is already active");
            }

            try
            {
                MessageBox = viewModel;
                viewModel.IsOpen = true;
                // IsOpen was just set to true, so the first false value can only come from
                // closing; Take(1) then completes the awaited sequence.
                await viewModel.WhenAnyValue(x => x.IsOpen).Where(x => x == false).Take(1);
                return viewModel.Result;
            }
            finally
            {
                // Clearing in finally runs even on failure, so a faulted dialog does not block
                // later ones.
                MessageBox = null;
                viewModel.Dispose();
            }
        }
    }
}
