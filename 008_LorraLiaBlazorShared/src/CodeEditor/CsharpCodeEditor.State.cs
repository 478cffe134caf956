using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Threading;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.CodeEditor
{
    public partial class CsharpCodeEditor
    {
        private int loadingCount;
        private int busyCount;

        /// <summary>
        /// The editor stays loading until every returned handle is disposed; the state carries the
        /// latest reason.
        /// </summary>
        public IDisposable StartLoading(string reason)
        {
            Interlocked.Increment(ref loadingCount);
            IsLoading = true;
            IsLoadingState = new AnnotatedBoolean(true, reason);
            return Disposable.Create(() =>
            {
                if (Interlocked.Decrement(ref loadingCount) > 0)
                {
                    return;
                }

                IsLoading = false;
                IsLoadingState = new AnnotatedBoolean(false);
            });
        }

        /// <summary>
        /// Same as StartLoading, for work done on an already loaded script.
        /// </summary>
        public IDisposable MarkAsBusy(string reason)
        {
            Interlocked.Increment(ref busyCount);
            IsBusy = true;
            IsBusyState = new AnnotatedBoolean(true, reason);
            return Disposable.Create(() =>
            {
                if (Interlocked.Decrement(ref busyCount) > 0)
                {
                    return;
                }

                IsBusy = false;
                IsBusyState = new AnnotatedBoolean(false);
            });
        }

        /// <summary>
        /// Adds the editor's file commands that exist to a context menu.
        /// </summary>
        public void AddItemsToContextMenu(IList<BlazorContextMenuItem> itemsList)
        {
            AddIfExists("Add file", AddItemCommand);
            AddIfExists("Add embedded resource", AddEmbeddedResourceCommand);
            AddIfExists("Rename", RenameItemCommand);
            AddIfExists("Remove", RemoveItemCommand);
            AddIfExists("Script properties", ShowScriptPropertiesCommand);

            void AddIfExists(string title, ICommandWrapper command)
            {
                if (command != null)
                {
                    itemsList.Add(new BlazorContextMenuItem(title, command));
                }
            }
        }
    }
}
