/*
 * Shows modal message boxes and awaits their closing. Each public method builds a view model from
 * a factory, fills it in and passes it on, and ShowMessageBoxInternal is the one place that shows
 * it. That method publishes the box through MessageBox and waits until its IsOpen turns false. The
 * previous box is put back afterwards, so nested calls unwind like a stack.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DynamicData;
using TordaLor.Dialogs.ViewModels;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.UI;
using ReactiveUI;

namespace TordaLor.Dialogs.Services
{
    internal sealed class MessageBoxService : DisposableReactiveObject, IMessageBoxService
    {
        private static readonly IFluentLog Log = typeof(MessageBoxService).PrepareLogger();
        private readonly IFactory<InputMessageBoxViewModel> inputMessageBoxFactory;
        private readonly IFactory<TextMessageBoxViewModel> textMessageBoxFactory;
        private readonly IFactory<MessageBoxHostWithContentViewModelBase> messageBoxHostWithContentFactory;

        public IMessageBoxHost MessageBox { get; private set; }

        public async Task<MessageBoxElement> ShowMessageBox(MessageBoxHostViewModel newMessageBox)
        {
            await ShowMessageBoxInternal(newMessageBox);
            return newMessageBox.Result;
        }
        
        public async Task<bool> ShowQuestion(string title, string content)
        {
            Log.Info($"Showing question {new { title, content }}");
            var result = await ShowMessageBox(title, content, string.Empty, true, MessageBoxElement.Yes, MessageBoxElement.No);
            Log.Info($"Showed question {new { title, result = result.Item1 }}");
            // Only Yes counts as true; any other returned element gives false.
            return result.Item1 == MessageBoxElement.Yes;
        }

        public async Task<T> ShowDialog<T>(string title, IMessageBoxViewModel<T> content)
        {
            Log.Debug(() => $"{new { title, content }}");
            using var newMessageBox = messageBoxHostWithContentFactory.Create();
            newMessageBox.Content = content;
            // The forwarding controller passes a close to both controllers: the capturing one
            // keeps the value, and the other one closes the host. That close ends the wait in
            // ShowMessageBoxInternal, so Result is already set when it is read.
            var closeController = new CapturingCloseController<T>();

            void CloseNewMessageBox(T obj) => newMessageBox.Close();

            var controller = new CloseController<T>(CloseNewMessageBox);
            var forwardingController = new ForwardingCloseController<T>(closeController, controller);

            newMessageBox.Title = title;
            content.CloseController = forwardingController;

            await ShowMessageBoxInternal(newMessageBox);
            return closeController.Result;
        }

        public async Task<string> ShowInputBox(string title, string content, string contentHint)
        {
            // This view model is only the content, and ShowDialog wraps it in its own host. Both
            // are disposed when their methods return, after the dialog has closed.
            using var newMessageBox = inputMessageBoxFactory.Create();
            newMessageBox.Content = content;
            newMessageBox.ContentHint = contentHint;
            return await ShowDialog<string>(title, newMessageBox);
        }

        public async Task<(MessageBoxElement, string)> ShowMessageBox(
            string title,
            string content,
            string contentHint,
            bool isReadOnly,
            params MessageBoxElement[] buttons)
        {
            Log.Debug(() => $"{new { title, content, contentHint, isReadOnly, buttons}}");
            using var newMessageBox = textMessageBoxFactory.Create();
            
            newMessageBox.Title = title;
            newMessageBox.Content = content;
            newMessageBox.ContentHint = contentHint;
            newMessageBox.IsReadOnly = isReadOnly;
            // The commands are cleared before the given buttons are added, so only those buttons
            // appear. An empty buttons array leaves the box with no commands.
            newMessageBox.AvailableCommands.Clear();
            newMessageBox.AvailableCommands.Add(buttons);
            
            var result = await ShowMessageBox(newMessageBox);
            // Content is read after closing, so when isReadOnly is false the caller gets the text
            // the user edited.
            return (result, newMessageBox.Content);
        }

        public async Task<MessageBoxElement> ShowMessageBox(
            string title,
            IMessageBoxViewModel content,
            params MessageBoxElement[] buttons)
        {
            Log.Debug(() => $"{new {title, content, buttons}}");
            using var newMessageBox = messageBoxHostWithContentFactory.Create();

            newMessageBox.Content = content;
            newMessageBox.Title = title;
            newMessageBox.AvailableCommands.Clear();
            newMessageBox.AvailableCommands.Add(buttons);
            
            return await ShowMessageBox(newMessageBox);
        }

        private async Task ShowMessageBoxInternal(MessageBoxHostViewModel newMessageBox)
        {
            // If a box is already shown, it is replaced, not queued. It is saved here so the
            // finally block can show it again.
            var previousMessageBox = MessageBox;
            if (previousMessageBox != null)
            {
                Log.Warn($"Another message box is already shown, replacing it with {newMessageBox}");
            }

            try
            {
                MessageBox = newMessageBox;
                // IsOpen is set before subscribing, so the first value WhenAnyValue emits is true
                // and is filtered out. The wait then lasts until a later change to false, and
                // Take(1) completes the awaited sequence on that change.
                newMessageBox.IsOpen = true;
                await newMessageBox
                    .WhenAnyValue(x => x.IsOpen)
                    .Where(x => x == false)
                    .Take(1);
            }
            finally
            {
                // This runs even if the wait throws, so MessageBox never keeps pointing at a box
                // that has closed.
                MessageBox = previousMessageBox;
            }
        }
    }
}
