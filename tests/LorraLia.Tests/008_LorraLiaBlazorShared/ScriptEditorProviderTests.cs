using System;
using System.Linq;
using BlazorMonacoEditor.Interop;
using LorraLia.Blazor.Shared.CodeEditor.Completion;
using LorraLia.Blazor.Shared.CodeEditor.Services;
using LorraLia.Blazor.Shared.Controls;
using LorraLia.Blazor.Shared.CodeEditor.Hover;
using LorraLia.Blazor.Shared.CodeEditor.Signatures;
using LorraLia.Blazor.Shared.CodeEditor.Templates;
using LorraLia.Repl;
using LorraLia.Tests.UI;
using Microsoft.CodeAnalysis.Text;
using TordaLor.Prism;
using Unity;
using Xunit;

namespace LorraLia.Tests.BlazorShared
{
    public class ScriptEditorProviderTests
    {
        private static readonly Uri ModelUri = new("inmemory://model/1");

        [Fact]
        public async Task CompletesMembersOfScriptVariable()
        {
            var container = StartContainer.Create();
            using var script = container.Resolve<IFactory<IAuraScript, AuraScriptArgs>>().Create(new AuraScriptArgs { ProjectName = "Test" });
            script.SourceCode = SourceText.From("var x = \"a\";\nx.");
            var provider = container.Resolve<IScriptCompletionProvider>();
            using var registration = provider.RegisterDocument(ModelUri, script, script.ScriptDocumentId);

            var items = await provider.ProvideCompletionItems(ModelUri.ToString(), new MonacoPosition { LineNumber = 2, Column = 3 });

            Assert.Contains(items, x => x.Label == "Length");
        }

        [Fact]
        public async Task HoverAndSignatureHelpDescribeTheCall()
        {
            var container = StartContainer.Create();
            using var script = container.Resolve<IFactory<IAuraScript, AuraScriptArgs>>().Create(new AuraScriptArgs { ProjectName = "Test" });
            script.SourceCode = SourceText.From("var x = \"a\";\nx.Substring(1, ");
            var hover = container.Resolve<IRoslynHoverProvider>();
            var signatures = container.Resolve<IRoslynSignatureHelpProvider>();
            await hover.SetDocument(script.Workspace, script.ScriptDocumentId);
            using var registration = signatures.RegisterDocument(ModelUri, script.Workspace, script.ScriptDocumentId);

            var tip = await hover.ProvideHover(ModelUri.ToString(), new MonacoPosition { LineNumber = 2, Column = 5 });
            var help = await signatures.ProvideSignatureHelp(ModelUri.ToString(), new MonacoPosition { LineNumber = 2, Column = 16 });

            Assert.Contains(tip.Contents, x => x.Value.Contains("Substring"));
            Assert.Equal(2, help.Signatures.Count);
            Assert.Equal(1, help.ActiveParameter);
            Assert.Equal(2, help.Signatures[help.ActiveSignature].Parameters.Count);
        }
    
        [Fact]
        public async Task CodeActionsFixTheErrorAtTheRange()
        {
            var container = StartContainer.Create();
            using var script = container.Resolve<IFactory<IAuraScript, AuraScriptArgs>>().Create(new AuraScriptArgs { ProjectName = "Test" });
            script.SourceCode = SourceText.From("var x = new StringBuilder();");
            var provider = container.Resolve<IRoslynCodeActionProvider>();
            using var registration = provider.RegisterDocument(ModelUri, script.Workspace, script.ScriptDocumentId, default);

            var actions = await provider.ProvideCodeActions(ModelUri.ToString(), new MonacoRange { StartLineNumber = 1, StartColumn = 13, EndLineNumber = 1, EndColumn = 13 });

            var fix = Assert.Single(actions, x => x.Kind == "quickfix" && x.Title == "using System.Text;");
            Assert.Equal("using System.Text;", Assert.Single(fix.Edits).Text.Trim());
        }

        [Fact]
        public async Task TheEditorListsTheCompileErrorsOfItsDocument()
        {
            var container = StartContainer.Create();
            using var script = container.Resolve<IFactory<IAuraScript, AuraScriptArgs>>().Create(new AuraScriptArgs { ProjectName = "Test" });
            script.SourceCode = SourceText.From("var x = 1;\nx = y;");

            var html = await BlazorScreen.RenderAsync<CsharpCodeEditor>(container, new Dictionary<string, object>
            {
                { nameof(CsharpCodeEditor.Workspace), script.Workspace },
                { nameof(CsharpCodeEditor.DocumentId), script.ScriptDocumentId },
                { nameof(CsharpCodeEditor.SourceText), script.SourceCode },
            });

            Assert.Contains("Error CS0103 (2)", html);
        }

        [Fact]
        public async Task TheProjectEditorAddsADocumentFromATemplateToTheScriptsProject()
        {
            var container = StartContainer.Create();
            using var script = container.Resolve<IFactory<IAuraScript, AuraScriptArgs>>().Create(new AuraScriptArgs { ProjectName = "Test" });
            var templates = new CodeEditorFileTemplate[] { new CsharpFileTemplate { Name = "Helper", FileType = CodeFileType.CSharp } };

            var html = await EditorScreen.ChangeAsync(container, typeof(LorraLia.Blazor.Shared.CodeEditor.CsharpCodeEditor), new Dictionary<string, object>
            {
                { "Script", script },
                { "FileTemplates", templates },
            }, "AddItem", "Helper");

            var document = Assert.Single(script.Workspace.CurrentSolution.GetProject(script.ContainerProjectId)!.Documents, x => x.Name == "Helper.cs");
            Assert.Contains("public class Helper", (await document.GetTextAsync()).ToString());
            Assert.Contains(">Helper.cs</option>", html);
        }
    }
}
