/*
 * Parameter surface of a reactive tree component for embedded resources. The parent supplies the
 * items, one focused resource and a set of selected resource ids. Changes go back out only through
 * the three callbacks. Nothing is stored here beyond the bound parameters.
 */
using System.Collections.Generic;
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.CodeAnalysis;
using TordaLor;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor.Tabs
{
    public partial class ScriptPropertyEditorEmbeddedResourceTree : BlazorReactiveComponent
    {
        [Parameter]
        public string Title { get; set; } = string.Empty;

        [Parameter]
        public int Count { get; set; }

        [Parameter]
        public string CountText { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to a shared empty array instead of null, so markup can enumerate it before the
        /// parent binds a list.
        /// </summary>
        [Parameter]
        public IReadOnlyList<ScriptPropertyEditorEmbeddedResourceViewItem> Items { get; set; } = System.Array.Empty<ScriptPropertyEditorEmbeddedResourceViewItem>();

        [Parameter]
        public ScriptPropertyEditorEmbeddedResourceViewItem? SelectedResource { get; set; }

        /// <summary>
        /// Selection is keyed by Roslyn DocumentId. The empty immutable set default means
        /// membership checks need no null test.
        /// </summary>
        [Parameter]
        public IReadOnlySet<DocumentId> SelectedResourceIds { get; set; } = System.Collections.Immutable.ImmutableHashSet<DocumentId>.Empty;

        [Parameter]
        public EventCallback<ScriptPropertyEditorEmbeddedResourceViewItem> SelectedResourceChanged { get; set; }

        [Parameter]
        public EventCallback<ScriptPropertyEditorEmbeddedResourceViewItem> ResourceSelectionToggled { get; set; }

        [Parameter]
        public EventCallback SelectAllResourcesRequested { get; set; }

        [Parameter]
        public string EmptyText { get; set; } = "No embedded resources";

        [Parameter]
        public string TestId { get; set; } = string.Empty;

        [Parameter]
        public string AdditionalClass { get; set; } = string.Empty;

        [Parameter]
        public string TruncationMessage { get; set; } = string.Empty;

        [Parameter]
        public string TruncationTestId { get; set; } = string.Empty;
    }
}
