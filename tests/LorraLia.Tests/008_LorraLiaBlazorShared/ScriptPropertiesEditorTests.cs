using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorraLia.Blazor.Shared.ScriptPropertyEditor;
using LorraLia.CsScriptAuras.Triggers.CsharpScript;
using LorraLia.Repl;
using LorraLia.Scripting.Projects;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using LorraLia.Tests.UI;
using TordaLor.Prism;
using Unity;
using Xunit;

namespace LorraLia.Tests.BlazorShared
{
    public class ScriptPropertiesEditorTests
    {
        private static readonly CsharpPackageReference Dapper = new("Dapper", "2.1.35");
        private static readonly CsharpPackageReference Json = new("Newtonsoft.Json", "13.0.3");

        [Fact]
        public async Task TheNugetTabAddsAndRemovesThePackagesOfTheScriptTrigger()
        {
            using var container = StartContainer.Create();
            using var trigger = container.Resolve<IAuraObjectFactory>().CreateModel<IAuraTrigger>(new CsharpScriptTriggerProperties
            {
                ProjectProperties = new EyeProjectProperties
                {
                    PackageReferences = new[] { Dapper },
                    Files = new[] { new EyeProjectFile { Name = "Script.csx", Path = "Script.csx", Content = "return true;" } },
                },
            });
            using var editor = CreateEditor(container, ((ICsharpScriptTrigger)trigger).Script);
            editor.SelectedTab = ScriptPropertyEditorTabKind.Nuget;

            var html = await EditorScreen.ChangeAsync(container, typeof(AuraScriptPropertiesEditor), new Dictionary<string, object> { { "DataContext", (IScriptPropertyEditorViewModel)editor } }, "AddPackage", "Newtonsoft.Json 13.0.3");

            Assert.Contains("Dapper 2.1.35", html);
            Assert.Contains("Newtonsoft.Json 13.0.3", html);
            Assert.Equal(new[] { Dapper, Json }, ((CsharpScriptTriggerProperties)trigger.Properties).ProjectProperties.PackageReferences);

            editor.NugetTab.SelectedPackage = editor.NugetTab.InstalledPackages.First(x => x.Id == Dapper.Id);
            await editor.NugetTab.RemovePackageCommand.ExecuteAsync();

            Assert.Equal(Json, Assert.Single(((CsharpScriptTriggerProperties)trigger.Properties).ProjectProperties.PackageReferences));
        }

        [Fact]
        public async Task TheReferencesTabAddsAnAssemblyFileToTheScript()
        {
            using var container = StartContainer.Create();
            using var script = container.Resolve<IFactory<IAuraScript, AuraScriptArgs>>().Create(new AuraScriptArgs { ProjectName = "Test" });
            using var editor = CreateEditor(container, script);
            editor.SelectedTab = ScriptPropertyEditorTabKind.References;

            var html = await EditorScreen.ChangeAsync(container, typeof(AuraScriptPropertiesEditor), new Dictionary<string, object> { { "DataContext", (IScriptPropertyEditorViewModel)editor } }, "AddAssemblyPath", "libs/Helper.dll");

            Assert.StartsWith("#r \"assemblyPath: libs/Helper.dll\"", script.SourceCode.ToString());
            Assert.Contains("#r libs/Helper.dll", html);
        }

        private static ScriptPropertyEditorViewModel CreateEditor(IUnityContainer container, IAuraScript script)
        {
            return container.Resolve<IFactory<ScriptPropertyEditorViewModel, string, ScriptPropertyEditorStoredScript, IAuraScript, ScriptPropertyEditorEditSession, IScriptPropertyEditorEmbeddedResourcesTabViewModel>>()
                .Create(script.Title, null, script, new ScriptPropertyEditorEditSession(script), null);
        }
    }
}
