using System.Collections.Immutable;
using LorraLia.Repl.Internal;
using LorraLia.Repl.Scaffolding;
using Microsoft.AspNetCore.Razor.Language;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Visitors;

internal sealed partial class RazorVisitor
{
    /// <summary>
    /// Turns the .razor documents of the projects into C#: first their declarations (so components can see each other),
    /// then the full components against the project's references and those declarations. Each .razor document is
    /// replaced by its generated .razor.g.cs document.
    /// </summary>
    internal static async Task<Solution> CompileRazor(
        Solution solution,
        ImmutableArray<ProjectId> projectIds,
        ImmutableArray<string> imports,
        BenchmarkTimer sw,
        CancellationToken cancellationToken)
    {
        foreach (var projectId in projectIds)
        {
            var project = solution.GetRequiredProject(projectId);
            var razorDocuments = project.Documents.Where(x => x.GetFileType() == CodeFileType.Razor).ToArray();
            if (razorDocuments.Length == 0)
            {
                continue;
            }

            var fileSystem = new VirtualRazorProjectFileSystem { RootNamespace = GetRootNamespace(project) };
            var declarations = await PrepareRazorDocuments(razorDocuments, Array.Empty<MetadataReference>(), Array.Empty<string>(), configuration, fileSystem, declarationsOnly: true).ConfigureAwait(false);
            var declarationsProject = project.RemoveDocuments(razorDocuments.Select(x => x.Id).ToImmutableArray());
            foreach (var declaration in declarations)
            {
                declarationsProject = declarationsProject.AddDocument(declaration.Source.FilePath + ".g.cs", declaration.GetCSharpDocument().GeneratedCode).Project;
            }

            var declarationsReference = await CompileRazorReferences(declarationsProject, cancellationToken).ConfigureAwait(false);
            sw.Step($"Razor declarations of {project.Name} compiled");

            var references = project.MetadataReferences.Append(declarationsReference).ToArray();
            var components = (await PrepareRazorDocuments(razorDocuments, references, imports.ToArray(), configuration, fileSystem, declarationsOnly: false).ConfigureAwait(false)).ToArray();
            for (var i = 0; i < razorDocuments.Length; i++)
            {
                var razorDocument = razorDocuments[i];
                solution = solution
                    .RemoveDocument(razorDocument.Id)
                    .AddDocument(DocumentId.CreateNewId(projectId), razorDocument.Name + ".g.cs", SourceText.From(components[i].GetCSharpDocument().GeneratedCode), filePath: razorDocument.GetFilePath() + ".g.cs");
            }

            sw.Step($"Razor components of {project.Name} generated: {razorDocuments.Length}");
        }

        return solution;
    }

    /// <summary>
    /// Puts each code-behind class into the namespace of the component it belongs to, so both halves of the partial
    /// class meet when the saved project is built.
    /// </summary>
    private async Task<Solution> ReforgeCodeBehindNamespaces(
        Solution solution,
        ProjectId containerProjectId,
        ImmutableArray<ProjectId> projectIds,
        CancellationToken cancellationToken)
    {
        foreach (var projectId in projectIds.Prepend(containerProjectId).Distinct())
        {
            var project = solution.GetRequiredProject(projectId);
            var razorDocuments = project.Documents.Concat<TextDocument>(project.AdditionalDocuments).Where(x => x.GetFileType() == CodeFileType.Razor).ToArray();
            foreach (var razorDocument in razorDocuments)
            {
                var text = await razorDocument.GetTextAsync(cancellationToken).ConfigureAwait(false);
                var fileSystem = new VirtualRazorProjectFileSystem { RootNamespace = GetRootNamespace(project) };
                var engine = CreateRazorProjectEngine(Array.Empty<MetadataReference>(), Array.Empty<string>(), configuration, fileSystem);
                var info = ExtractRazorClassInfo(engine.ProcessDeclarationOnly(CreateRazorProjectItem(razorDocument.Name, text.ToString())));

                var codeBehind = await FindCodeBehind(info, solution.GetRequiredProject(projectId), cancellationToken).ConfigureAwait(false);
                if (codeBehind == null || await codeBehind.GetSyntaxRootAsync(cancellationToken).ConfigureAwait(false) is not CompilationUnitSyntax root)
                {
                    continue;
                }

                var namespaceDeclaration = root.DescendantNodes().OfType<BaseNamespaceDeclarationSyntax>().FirstOrDefault();
                if (namespaceDeclaration == null || namespaceDeclaration.Name.ToString() == info.Namespace)
                {
                    continue;
                }

                var updatedRoot = root.ReplaceNode(namespaceDeclaration, namespaceDeclaration.WithName(SyntaxFactory.ParseName(info.Namespace).WithTriviaFrom(namespaceDeclaration.Name)));
                solution = codeBehind.WithSyntaxRoot(updatedRoot).Project.Solution;
            }
        }

        return solution;
    }
}
