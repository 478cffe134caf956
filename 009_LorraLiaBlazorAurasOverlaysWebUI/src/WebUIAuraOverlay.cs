using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using DynamicData;
using LorraLia.Controls.Overlay.Models;
using LorraLia.Repl;
using LorraLia.Scripting.Projects;
using LorraLia.Scripting.Services;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using ReactiveUI;
using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace LorraLia.BlazorAuras.Overlays.WebUI
{
    /// <summary>
    /// Overlay that shows a Blazor page written in its own script project. The saved project (ProjectProperties)
    /// fills Project and is saved back as loaded; the auras the scripts refer to are ScriptReferences, linked through
    /// LinkedAuras. The project is a library compiled against the program's loaded assemblies; its Compiler rebuilds
    /// it on each change of its files, and ViewType is the first component of the last successful build that is an
    /// IWebUIComponent (a page deriving from WebUIComponent). A failed build keeps the previous ViewType and reports its errors to ErrorProvider.
    /// </summary>
    public sealed class WebUIAuraOverlay : AuraOverlayBase<WebUIOverlayProperties>, IWebUIAuraOverlay
    {
        private readonly ReplProject project;
        private EyeProjectProperties projectProperties;

        public WebUIAuraOverlay(IAuraListStateEvaluator linkedAuras, IFactory<IContinuousCompiler, IReplProject> compilerFactory)
        {
            LinkedAuras = linkedAuras.AddTo(Anchors);
            project = new ReplProject(nameof(WebUIAuraOverlay)).AddTo(Anchors);
            project.ParseOptions = new CSharpParseOptions(LanguageVersion.Preview);
            project.CompilationOptions = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, nullableContextOptions: NullableContextOptions.Disable);
            project.AddAssemblies(AppDomain.CurrentDomain.GetAssemblies());
            Compiler = compilerFactory.Create(project);
            (Compiler as IDisposable)?.AddTo(Anchors);
            Diagnostics = Compiler.Diagnostics;
            Compiler.Compile
                .Subscribe(x => OnCompiled(x.scriptResult, x.assembly))
                .AddTo(Anchors);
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

        public Type ViewType { get; private set; }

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

        private void OnCompiled(CompileToAssemblyResult result, Assembly assembly)
        {
            ErrorProvider.ClearErrors();
            foreach (var error in result.Diagnostics.Where(x => x.Severity == DiagnosticSeverity.Error))
            {
                ErrorProvider.SetError(new ErrorInfo($"{error.File}({error.Line}): {error.Code} {error.Description}", DateTimeOffset.Now));
            }

            if (assembly == null)
            {
                return;
            }

            ViewType = assembly.ExportedTypes.FirstOrDefault(x => !x.IsAbstract && typeof(IWebUIComponent).IsAssignableFrom(x));
            if (ViewType == null)
            {
                ErrorProvider.SetError(new ErrorInfo($"The project has no component that is an {nameof(IWebUIComponent)}", DateTimeOffset.Now));
            }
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
