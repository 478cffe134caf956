/*
 * Declares the state of a Monaco-based C# editor component. Parameters set its layout, status
 * panel and read-only behavior, injected services supply Roslyn completion, code actions, hover,
 * signature help, dialogs and notifications, and observable collections hold its items and
 * diagnostics. The component implements ICEContext, the same interface CodeEditorLeftToolbar takes
 * as its model. RoslynDocumentId is a small value-type key that pairs an optional path with a
 * Monaco text model id, and two keys match only when both parts are equal.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AntDesign;
using BlazorMonacoEditor;
using BlazorMonacoEditor.Services;
using DynamicData;
using DynamicData.Binding;
using Microsoft.AspNetCore.Components;
using Microsoft.CodeAnalysis;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using Microsoft.JSInterop;
using TordaLor.Scaffolding;
using LorraLia.Repl;
using LorraLia.Blazor.Shared.Services;
using LorraLia.Blazor.Shared.CodeEditor.Completion;
using LorraLia.Blazor.Shared.CodeEditor.Hover;
using LorraLia.Blazor.Shared.CodeEditor.Services;
using LorraLia.Blazor.Shared.CodeEditor.Signatures;
using LorraLia.Blazor.Shared.CodeEditor.Tabs;
using LorraLia.Blazor.Shared.CodeEditor.Templates;

namespace LorraLia.Blazor.Shared.CodeEditor
{
    public partial class CsharpCodeEditor : BlazorReactiveComponent, ICEContext
    {
        /// <summary>
        /// Because this is a const, its value is copied into any assembly that reads it at compile
        /// time, so changing it means rebuilding those callers.
        /// </summary>
        public const string EditorContextName = "EditorContext";

        public bool IsCompiling { get; }
        
        /// <summary>
        /// The empty immutable array default means code reading this never sees null unless a
        /// parent passes null explicitly.
        /// </summary>
        [Parameter]
        public IReadOnlyList<CodeEditorFileTemplate> FileTemplates { get; set; } = ImmutableArray<CodeEditorFileTemplate>.Empty;
        
        [Parameter]
        public CsharpCodeEditorFileTreeMode FileTreeMode { get; set; }
        
        [Parameter]
        public bool ShowCodeMap { get; set; }
        
        [Parameter]
        public bool ShowReadOnly { get; set; }

        [Parameter]
        public IAuraScript? Script { get; set; }

        [Parameter]
        public bool ShowStatusPanel { get; set; }

        [Parameter]
        public bool StatusPanelExpanded { get; set; }

        [Parameter]
        public EventCallback<bool> StatusPanelExpandedChanged { get; set; }

        [Parameter]
        public bool CanShowStatusPanel { get; set; }

        /// <summary>
        /// The toolbar is shown by default, and a parent hides it only by passing false.
        /// </summary>
        [Parameter]
        public bool ShowToolbar { get; set; } = true;

        [Parameter]
        public bool IsReadOnly { get; set; } = false;

        [Parameter]
        public string HideFilesByNameRegex { get; set; } = "_";

        public IObservableList<CompilationDiagnostic> Diagnostics { get; }
        public ICommandWrapper AddItemCommand { get; }
        public ICommandWrapper RemoveItemCommand { get; }
        public ICommandWrapper RenameItemCommand { get; }
        public ICommandWrapper AddEmbeddedResourceCommand { get; }
        public ICommandWrapper ShowScriptPropertiesCommand { get; }
        public MonacoEditorId EditorId { get; }

        /// <summary>
        /// These loading and busy flags have private setters, so parents can read them but only the
        /// component itself changes them.
        /// </summary>
        public bool IsLoading { get; private set; }
        public AnnotatedBoolean IsLoadingState { get; private set; }
        public bool IsBusy { get; private set; }
        public AnnotatedBoolean IsBusyState { get; private set; }
        
        /// <summary>
        /// Blazor sets injected properties after the constructor runs, so these services are null
        /// inside the constructor and can be used only from the lifecycle methods onward.
        /// </summary>
        [Inject]
        public IScriptCompletionProvider RoslynCompletionProvider { get; init; }
        
        [Inject]
        public IRoslynCodeActionProvider RoslynCodeActionProvider { get; init; }
        
        [Inject]
        public IRoslynHoverProvider RoslynHoverProvider { get; init; }
        
        [Inject]
        public IRoslynSignatureHelpProvider RoslynSignatureHelpProvider { get; init; }
        
        [Inject]
        public INotificationService NotificationService { get; init; }
        
        [Inject]
        public IConfirmService ConfirmService { get; init; }
        
        [Inject]
        public ModalService ModalService { get; init; }
        
        [Inject]
        public IMonacoInterop MonacoInterop { get; init; }
        
        [Inject]
        public IBlazorSaveFileDialog ExportEmbeddedResourceDialog { get; init; }
        
        [Inject]
        public IBlazorOpenFileDialog ImportEmbeddedResourceDialog { get; init; }

        [Inject]
        public IServiceProvider ServiceProvider { get; init; }

        public IObservableList<CEItemBase> Items { get; }
        /// <summary>
        /// Keyed by Roslyn's DocumentId, so an editor item can be found directly from a Roslyn
        /// document.
        /// </summary>
        public IObservableCache<RoslynCEItem, DocumentId> ItemsById { get; }
        /// <summary>
        /// Unlike the parameters above, this pair has no [Parameter] attribute, so a parent cannot
        /// set or bind it through markup attributes.
        /// </summary>
        public CEItemBase? SelectedItem { get; set; }
        public EventCallback<CEItemBase?> SelectedItemChanged { get; set; }
    }
    
    public readonly struct RoslynDocumentId : IEquatable<RoslynDocumentId>
    {
        private readonly string? path;
        private readonly TextModelId id;

        public string? Path => path;
        public TextModelId Id => id;

        /// <summary>
        /// Both operators delegate to Equals, which keeps ==, != and Equals consistent.
        /// </summary>
        public static bool operator !=(RoslynDocumentId left, RoslynDocumentId right)
        {
            return !left.Equals(right);
        }

        public static bool operator ==(RoslynDocumentId left, RoslynDocumentId right)
        {
            return left.Equals(right);
        }

        public override int GetHashCode()
        {
            // The hash uses the same two fields as Equals, so equal keys hash alike, and a null
            // path is accepted by HashCode.Combine.
            return HashCode.Combine(path, id);
        }

        public override bool Equals(object? obj)
        {
            // A null argument or an object of any other type gives false; otherwise the typed
            // overload decides.
            return obj is RoslynDocumentId other && Equals(other);
        }

        public bool Equals(RoslynDocumentId other)
        {
            // string.Equals here is ordinal and case-sensitive and treats two null paths as equal.
            // The two-argument Equals call resolves to the static object.Equals, so TextModelId's
            // own Equals override decides whether the ids match.
            return string.Equals(path, other.path) && Equals(id, other.id);
        }
    }
}
