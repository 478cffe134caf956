using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BlazorMonacoEditor;
using DynamicData;
using LorraLia.Blazor.Shared.CodeEditor.Tabs;
using LorraLia.Blazor.Shared.CodeEditor.Templates;
using LorraLia.Blazor.Shared.Services;
using LorraLia.Repl;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.CodeEditor
{
    /// <summary>
    /// The project editor of a script: its items are the documents of the script's projects (the script's own
    /// document first; names matching HideFilesByNameRegex are left out), each shown through its text model, which
    /// the language services know it by. Text set on an item's model goes into the script's document; files are
    /// added from the templates to the script's container project (the script project holds the script alone). The
    /// script's properties open in the script properties editor through the web view's displayer.
    /// </summary>
    public partial class CsharpCodeEditor
    {
        private readonly SourceList<CEItemBase> items = new();
        private readonly SourceList<CompilationDiagnostic> diagnostics = new();
        private readonly SerialDisposable scriptAnchors = new();
        private IAuraScript shownScript;

        public CsharpCodeEditor()
        {
            Items = items.AsObservableList();
            ItemsById = items.Connect().Filter(x => x is RoslynCEItem).Transform(x => (RoslynCEItem)x).AddKey(x => x.DocumentId).AsObservableCache().AddTo(Anchors);
            Diagnostics = diagnostics.AsObservableList();
            EditorId = new MonacoEditorId(Guid.NewGuid().ToString());
            AddItemCommand = CommandWrapper.Create<CodeEditorFileTemplate>(AddItem);
            RemoveItemCommand = CommandWrapper.Create<CEItemBase>(RemoveItem);
            RenameItemCommand = CommandWrapper.Create<string>(RenameSelectedItem);
            ShowScriptPropertiesCommand = CommandWrapper.Create(() => ServiceProvider.GetRequiredService<IAuraScriptPropertiesEditorDisplayer>().ShowDialogAsync(new AuraScriptPropertiesEditorArgs(Script)));
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await RoslynCompletionProvider.Register();
            await RoslynHoverProvider.Register();
            await RoslynSignatureHelpProvider.Register();
            await RoslynCodeActionProvider.Register();
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            if (Script == shownScript)
            {
                return;
            }

            shownScript = Script;
            var anchors = new CompositeDisposable();
            scriptAnchors.Disposable = anchors;
            ClearItems();
            if (Script == null)
            {
                return;
            }

            var workspace = Script.Workspace;
            anchors.Add(RoslynCompletionProvider.AddWorkspace(Script));
            workspace.WorkspaceChanged += OnWorkspaceChanged;
            anchors.Add(Disposable.Create(() => workspace.WorkspaceChanged -= OnWorkspaceChanged));
            using (StartLoading($"Loading {Script.Title}"))
            {
                await Refresh();
            }
        }

        public async Task Select(CEItemBase item)
        {
            SelectedItem = item;
            if (item is RoslynCEItem document)
            {
                await RoslynHoverProvider.SetDocument(Script.Workspace, document.DocumentId);
                await RoslynSignatureHelpProvider.SetDocument(Script.Workspace, document.DocumentId);
                await RoslynCodeActionProvider.SetDocument(Script.Workspace, document.DocumentId, EditorId, document.TextModel.Id);
            }

            await SelectedItemChanged.InvokeAsync(item);
        }

        /// <summary>
        /// The text edited in the editor becomes the item's model text, and so its document's text.
        /// </summary>
        public async Task SetText(RoslynCEItem item, string text)
        {
            await item.TextModel.SetTextAsync(SourceText.From(text ?? string.Empty));
            await Refresh();
        }

        /// <summary>
        /// Reads the items and their texts again from the script's projects, and the compile diagnostics of the project.
        /// </summary>
        private async Task Refresh()
        {
            var script = Script;
            var solution = script.Workspace.CurrentSolution;
            var documents = script.Projects
                .Select(solution.GetProject)
                .Where(x => x != null)
                .SelectMany(x => x.Documents.Concat<TextDocument>(x.AdditionalDocuments))
                .Where(x => x.Id == script.ScriptDocumentId || string.IsNullOrEmpty(HideFilesByNameRegex) || !Regex.IsMatch(x.Name, HideFilesByNameRegex))
                .OrderBy(x => x.Id != script.ScriptDocumentId)
                .ToList();

            var current = new List<CEItemBase>();
            foreach (var document in documents)
            {
                var existing = ItemsById.Lookup(document.Id);
                var item = existing.HasValue ? existing.Value : CreateItem(script, document);
                item.Name = document.Name;
                item.TextModel.Text = await document.GetTextAsync();
                current.Add(item);
            }

            var removed = items.Items.Except(current).ToList();
            items.EditDiff(current);
            removed.ForEach(x => x.Dispose());
            if (SelectedItem == null || !current.Contains(SelectedItem))
            {
                await Select(current.FirstOrDefault());
            }

            var found = await script.GetDiagnostics();
            diagnostics.EditDiff(found.Select(CompilationDiagnostic.FromCSharpDiagnostic).ToList());
        }

        private RoslynCEItem CreateItem(IAuraScript script, TextDocument document)
        {
            var item = new RoslynCEItem(this, document);
            var modelId = item.TextModel.Id;
            item.Anchors.Add(RoslynCompletionProvider.RegisterDocument(modelId, script, item.DocumentId));
            item.Anchors.Add(RoslynHoverProvider.RegisterDocument(script.Workspace, item.DocumentId, modelId));
            item.Anchors.Add(RoslynSignatureHelpProvider.RegisterDocument(script.Workspace, item.DocumentId, modelId));
            item.Anchors.Add(RoslynCodeActionProvider.RegisterDocument(script.Workspace, item.DocumentId, EditorId, modelId));
            item.Anchors.Add(item.TextModel.WhenChanged.Subscribe(_ => ApplyText(script, item)));
            return item;
        }

        private static void ApplyText(IAuraScript script, RoslynCEItem item)
        {
            var text = item.TextModel.Text;
            if (item.DocumentId == script.ScriptDocumentId)
            {
                script.SourceCode = text;
                return;
            }

            var solution = script.Workspace.CurrentSolution;
            script.Workspace.SetCurrentSolutionEx(solution.GetDocument(item.DocumentId) != null
                ? solution.WithDocumentText(item.DocumentId, text)
                : solution.WithAdditionalDocumentText(item.DocumentId, text));
        }

        /// <summary>
        /// Adds the files of the template to the script's container project (C# files as documents, the others as
        /// additional documents) and selects the last one.
        /// </summary>
        private async Task AddItem(CodeEditorFileTemplate template)
        {
            var solution = Script.Workspace.CurrentSolution;
            var files = template.Generate(solution.GetProject(Script.ContainerProjectId)).ToList();
            foreach (var file in files)
            {
                var text = SourceText.From(file.Content ?? string.Empty);
                solution = file.FileType == CodeFileType.CSharp
                    ? solution.AddDocument(file.DocumentId, file.Name, text, filePath: file.Path)
                    : solution.AddAdditionalDocument(file.DocumentId, file.Name, text, filePath: file.Path);
            }

            Script.Workspace.SetCurrentSolutionEx(solution);
            await Refresh();
            if (files.Count > 0 && ItemsById.Lookup(files[^1].DocumentId) is { HasValue: true } added)
            {
                await Select(added.Value);
            }
        }

        private async Task RemoveItem(CEItemBase item)
        {
            if ((item ?? SelectedItem) is not RoslynCEItem document || document.ReadOnly.HasFlag(CodeEditorReadonlyState.NoRename))
            {
                return;
            }

            var solution = Script.Workspace.CurrentSolution;
            Script.Workspace.SetCurrentSolutionEx(solution.GetDocument(document.DocumentId) != null
                ? solution.RemoveDocument(document.DocumentId)
                : solution.RemoveAdditionalDocument(document.DocumentId));
            await Refresh();
        }

        private async Task RenameSelectedItem(string name)
        {
            if (SelectedItem is not RoslynCEItem document || document.ReadOnly.HasFlag(CodeEditorReadonlyState.NoRename) || string.IsNullOrWhiteSpace(name))
            {
                return;
            }

            var solution = Script.Workspace.CurrentSolution;
            var id = document.DocumentId;
            Script.Workspace.SetCurrentSolutionEx(solution.GetDocument(id) != null
                ? solution.WithDocumentName(id, name).WithDocumentFilePath(id, name)
                : solution.RemoveAdditionalDocument(id).AddAdditionalDocument(id, name, await solution.GetAdditionalDocument(id)!.GetTextAsync(), filePath: name));
            await Refresh();
        }

        /// <summary>
        /// A change of the script's solution elsewhere (the synchronizer, another editor) is shown again.
        /// </summary>
        private void OnWorkspaceChanged(object sender, WorkspaceChangeEventArgs e)
        {
            _ = InvokeAsyncSafe(async () =>
            {
                if (shownScript == null || shownScript.Workspace != sender)
                {
                    return;
                }

                await Refresh();
                StateHasChanged();
            });
        }

        private void ClearItems()
        {
            var previous = items.Items.ToList();
            items.Clear();
            previous.ForEach(x => x.Dispose());
            diagnostics.Clear();
            SelectedItem = null;
        }

        public override async ValueTask DisposeAsync()
        {
            shownScript = null;
            scriptAnchors.Dispose();
            ClearItems();
            await RoslynCompletionProvider.DisposeAsync();
            await RoslynHoverProvider.DisposeAsync();
            await RoslynSignatureHelpProvider.DisposeAsync();
            await RoslynCodeActionProvider.DisposeAsync();
            await base.DisposeAsync();
        }
    }
}
