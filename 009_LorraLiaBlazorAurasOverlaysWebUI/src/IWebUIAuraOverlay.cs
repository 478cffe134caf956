/*
 * Defines a web UI overlay by combining shared overlay, binding, error, lock, REPL-project and
 * linked-aura contracts with diagnostics, a hotkey flag and a view type.
 */
using System;
using DynamicData;
using LorraLia.Repl;
using LorraLia.Scripting.Projects;
using LorraLia.Shared;
using LorraLia.Shared.Overlays;
using TordaLor.Bindings;
using TordaLor.Modularity;
using TordaLor.Native;

namespace LorraLia.BlazorAuras.Overlays.WebUI
{
    public interface IWebUIAuraOverlay : IAuraOverlay, IBindableReactiveObject, IHasErrors, ICanBeLocked, IHasReplProject, IHasLinkedAuras
    {
        IObservableList<CompilationDiagnostic> Diagnostics { get; }

        bool EnableBrowserHotkeys { get; }

        Type ViewType { get; }
    }
}
