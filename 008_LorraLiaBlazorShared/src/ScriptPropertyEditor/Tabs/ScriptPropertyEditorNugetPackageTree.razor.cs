/*
 * Parameter surface of a reactive tree component for NuGet packages. The parent supplies the
 * items, the selected package and busy and truncation text. A selection change is reported through
 * SelectedPackageChanged. Nothing is stored here beyond the bound parameters.
 */
using System.Collections.Generic;
using AntDesign;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Prism;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor.Tabs
{
    public partial class ScriptPropertyEditorNugetPackageTree : BlazorReactiveComponent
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
        public IReadOnlyList<ScriptPropertyEditorNugetPackageViewItem> Items { get; set; } = System.Array.Empty<ScriptPropertyEditorNugetPackageViewItem>();

        [Parameter]
        public ScriptPropertyEditorNugetPackageViewItem? SelectedPackage { get; set; }

        [Parameter]
        public EventCallback<ScriptPropertyEditorNugetPackageViewItem> SelectedPackageChanged { get; set; }

        [Parameter]
        public string EmptyText { get; set; } = "No nuget packages";

        /// <summary>
        /// IsBusy and BusyText are two separate inputs, so the parent sets both.
        /// </summary>
        [Parameter]
        public bool IsBusy { get; set; }

        [Parameter]
        public string BusyText { get; set; } = string.Empty;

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
