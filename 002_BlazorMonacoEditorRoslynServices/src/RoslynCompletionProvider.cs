using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using LorraLia.Scripting.Roslyn;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Completion;
using RoslynPad.Editor;

namespace BlazorMonacoEditor.Roslyn.Services
{
    /// <summary>
    /// Completions from Roslyn's completion service for a document of the workspace the controller was given.
    /// </summary>
    internal sealed class RoslynCompletionProvider : IRoslynCompletionProvider
    {
        public Workspace Workspace { get; set; }

        public DocumentId DocumentId { get; set; }

        public Document Document => Workspace == null || DocumentId == null ? null : Workspace.CurrentSolution.GetDocument(DocumentId);

        public async Task<CompletionResult> GetCompletionData(Document document, int position, char? triggerChar, bool useSignatureHelp)
        {
            var service = CompletionService.GetService(document);
            if (service == null)
            {
                return new CompletionResult(Array.Empty<ICompletionDataEx>());
            }

            var trigger = triggerChar is { } ch ? CompletionTrigger.CreateInsertionTrigger(ch) : CompletionTrigger.Invoke;
            var completions = await service.GetCompletionsAsync(document, position, trigger);
            return new CompletionResult(completions.ItemsList
                .Select(x => (ICompletionDataEx)new RoslynCompletionData(service, document, x))
                .ToList());
        }

        private sealed class RoslynCompletionData : IRoslynCompletionData
        {
            private readonly CompletionItem item;
            private readonly Lazy<CompletionDescription> description;

            public RoslynCompletionData(CompletionService service, Document document, CompletionItem item)
            {
                this.item = item;
                description = new Lazy<CompletionDescription>(() => service.GetDescriptionAsync(document, item).GetAwaiter().GetResult() ?? CompletionDescription.Empty);
            }

            public CompletionDescription DescriptionParts => description.Value;

            public ImageSource Image => null;

            public string Text => item.DisplayText;

            public object Content => item.DisplayTextPrefix + item.DisplayText + item.DisplayTextSuffix;

            public object Description => DescriptionParts.Text;

            public double Priority => item.Rules.MatchPriority;

            public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
            {
                textArea.Document.Replace(completionSegment, item.DisplayText);
            }
        }
    }
}
