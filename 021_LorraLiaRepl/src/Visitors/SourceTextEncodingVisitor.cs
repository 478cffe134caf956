/*
 * Runs before compilation. Each document whose SourceText has no encoding gets a new text with the
 * same content, UTF-8 encoding and a SHA-1 checksum; other documents are left untouched.
 */
using System.Text;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace LorraLia.Repl.Visitors
{
    internal sealed class SourceTextEncodingVisitor : AuraScriptVisitorBase
    {
        public SourceTextEncodingVisitor()
        {
            Priority = ScriptVisitorPriority.Lowest;
        }

        public override async Task<Solution> BeforeCompilationAsync(Solution solution)
        {
            var updatedSolution = solution;
            // Ids come from the original solution, but projects come from the updated one. Only
            // document texts change, so the project and document ids stay valid.
            foreach (var projectId in solution.ProjectIds)
            {
                var project = updatedSolution.GetProject(projectId);
                if (project is not null)
                {
                    foreach (var documentId in project.DocumentIds)
                    {
                        var document = project.GetDocument(documentId);
                        if (document is not null)
                        {
                            var sourceText = await document.GetTextAsync().ConfigureAwait(false);
                            if (sourceText.Encoding is null)
                            {
                                var sourceTextStr = sourceText.ToString();
                                // Rebuilt from the string, so the content stays the same while the
                                // encoding and the checksum algorithm are set.
                                var newText = SourceText.From(sourceTextStr, Encoding.UTF8, SourceHashAlgorithm.Sha1);
                                updatedSolution = updatedSolution.WithDocumentText(documentId, newText);   
                            }
                        }
                    }
                }
            }

            return updatedSolution;
        }
    }
}
