using System;
using System.Linq;
using System.Reactive.Linq;
using DynamicData;
using LorraLia.Controls.Overlay.Models;
using LorraLia.Repl;
using LorraLia.Scripting.Projects;
using LorraLia.Scripting.Services;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using Microsoft.CodeAnalysis;
using ReactiveUI;
using TordaLor.Scaffolding;

namespace LorraLia.BlazorAuras.Overlays.WebUI
{
    /// <summary>
    /// Overlay that shows a Blazor page written in its own script project. The saved project (ProjectProperties)
    /// fills Project and is saved back as loaded; the auras the scripts refer to are ScriptReferences, linked through
    /// LinkedAuras. No part compiles the project yet: Compiler and ViewType stay null, Diagnostics empty.
    /// </summary>
    public sealed class WebUIAuraOverlay : AuraOverlayBase<WebUIOverlayProperties>, IWebUIAuraOverlay
    {
        private readonly ReplProject project;
        private readonly ISourceList<CompilationDiagnostic> diagnostics = new SourceList<CompilationDiagnostic>();
        private EyeProjectProperties projectProperties;

        public WebUIAuraOverlay(IAuraListStateEvaluator linkedAuras)
        {
            LinkedAuras = linkedAuras.AddTo(Anchors);
            project = new ReplProject(nameof(WebUIAuraOverlay)).AddTo(Anchors);
            diagnostics.AddTo(Anchors);
            Diagnostics = diagnostics.AsObservableList().AddTo(Anchors);
            this.WhenAnyValue(x => x.Context)
                .Subscribe(x => LinkedAuras.Context = x)
                .AddTo(Anchors);
            RaisePropertiesWhen(LinkedAuras);
        }

        public IAuraListStateEvaluator LinkedAuras { get; }

        public IReplProject Project => project;

        public IContinuousCompiler Compiler { get; }

        public IObservableList<CompilationDiagnostic> Diagnostics { get; }

        [AuraProperty]
        public bool EnableBrowserHotkeys { get; set; }

        public Type ViewType { get; }

        protected override void VisitLoad(WebUIOverlayProperties source)
        {
            base.VisitLoad(source);
            EnableBrowserHotkeys = source.EnableBrowserHotkeys;
            if (source.ScriptReferences != null)
            {
                LinkedAuras.Properties = source.ScriptReferences;
            }

            projectProperties = source.ProjectProperties;
            project.Files.Edit(files =>
            {
                files.Clear();
                foreach (var file in projectProperties?.Files ?? Array.Empty<EyeProjectFile>())
                {
                    files.AddOrUpdate(new CodeFile
                    {
                        FullPath = file.FullPath ?? file.Path,
                        Name = file.Name,
                        Path = file.Path,
                        Content = file.Content,
                        Revision = file.Revision,
                        DocumentId = DocumentId.CreateNewId(project.ProjectId, file.Path),
                    });
                }
            });
        }

        protected override void VisitSave(WebUIOverlayProperties target)
        {
            base.VisitSave(target);
            target.EnableBrowserHotkeys = EnableBrowserHotkeys;
            target.ScriptReferences = LinkedAuras.Properties;
            target.ProjectProperties = projectProperties;
        }
    }
}
