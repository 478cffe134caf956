using System.Linq;
using LorraLia.Repl;
using LorraLia.Repl.Scaffolding;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.CodeAnalysis.Text;
using LorraLia.Tests.UI;
using TordaLor.Prism;
using Unity;
using Xunit;

namespace LorraLia.Tests.Repl
{
    public class AuraScriptTests
    {
        private static IAuraScript CreateScript(string sourceCode)
        {
            var script = StartContainer.Create().Resolve<IFactory<IAuraScript, AuraScriptArgs>>().Create(new AuraScriptArgs { ProjectName = "Test" });
            script.SourceCode = SourceText.From(sourceCode);
            return script;
        }

        [Fact]
        public async Task CompilesAndRunsScriptReturningValue()
        {
            using var script = CreateScript("var x = 40;\nreturn x + 2;");

            var state = await script.RunAsync();

            Assert.Equal(42, state.ReturnValue);
        }

        [Fact]
        public async Task ReportsSyntaxErrorWithItsLine()
        {
            using var script = CreateScript("var x = 1;\nreturn x + ;\n");

            var diagnostics = await script.GetDiagnostics();

            var error = Assert.Single(diagnostics, x => x.Severity == DiagnosticSeverity.Error);
            Assert.Equal(1, error.Location.GetLineSpan().StartLinePosition.Line);
            var exception = await Assert.ThrowsAsync<CompilationErrorException>(() => script.RunAsync());
            Assert.Contains(exception.Diagnostics, x => x.Id == error.Id);
        }

        [Fact]
        public async Task ScriptUsesAnotherFileOfItsProject()
        {
            using var script = CreateScript("return Helper.Answer() + 1;");
            script.Workspace.AddDocument(script.ContainerProjectId, "Helper.cs", SourceText.From("public static class Helper { public static int Answer() => 41; }"));

            var state = await script.RunAsync();

            Assert.Equal(42, state.ReturnValue);
        }

        [Fact]
        public async Task ChangedSourceIsRecompiledOnNextRun()
        {
            using var script = CreateScript("return 1;");
            Assert.Equal(1, (await script.RunAsync()).ReturnValue);
            Assert.True(script.Manager.IsCompiled());

            script.SourceCode = SourceText.From("return 2;");

            Assert.False(script.Manager.IsCompiled());
            Assert.Equal(2, (await script.RunAsync()).ReturnValue);
        }

        [Fact]
        public async Task SavedBinariesRunWithoutCompilingAgain()
        {
            using var compiled = CreateScript("return 6 * 7;");
            await compiled.RunAsync();
            using var state = new MemoryStream();
            await compiled.Manager.SaveState(state);
            using var loaded = CreateScript("return 6 * 7;");

            state.Position = 0;
            await loaded.Manager.LoadState(state);

            Assert.True(loaded.Manager.IsCompiled());
            Assert.Equal(42, (await loaded.RunAsync()).ReturnValue);
        }

        [Fact]
        public async Task RejectsHostObjectWhenScriptHasNoHostType()
        {
            using var script = CreateScript("return 1;");

            await Assert.ThrowsAsync<ArgumentException>(() => script.RunAsync(new object()));
        }
    }
}
