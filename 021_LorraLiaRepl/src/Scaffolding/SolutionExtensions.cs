/*
 * Adds lookups on a Roslyn solution that throw ApplicationException, naming the missing id and the
 * solution, instead of returning null. Also adds a helper that joins a project name and a unique
 * id into an assembly name.
 */
using System;
using Microsoft.CodeAnalysis;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Scaffolding;

public static class SolutionExtensions
{
    public static Project GetProjectOrThrow(this Solution solution, ProjectId projectId)
    {
        var project = solution.GetProject(projectId);
        // Null means the id is not in this solution snapshot, so an id taken from a newer snapshot
        // also throws here.
        if (project == null)
        {
            throw new ApplicationException($"Expected project {projectId} is not found in solution {solution}");
        }

        return project;
    }

    public static Document GetDocumentOrThrow(this Solution solution, DocumentId documentId)
    {
        var document = solution.GetDocument(documentId);
        if (document is null)
        {
            throw new ApplicationException($"Cannot find document for id {documentId} in solution {solution}");
        }

        return document;
    }

    /// <summary>
    /// Looks only among additional documents, whereas GetTextDocumentOrThrow accepts any kind of
    /// text document.
    /// </summary>
    public static TextDocument GetAdditionalDocumentOrThrow(this Solution solution, DocumentId documentId) =>
        solution.GetAdditionalDocument(documentId)
        ?? throw new ApplicationException($"Cannot find addition document for id {documentId} in solution {solution}");

    public static TextDocument GetTextDocumentOrThrow(this Solution solution, DocumentId documentId) =>
        solution.GetTextDocument(documentId)
        ?? throw new ApplicationException($"Cannot find addition document for id {documentId} in solution {solution}");

    public static async ValueTask<TextDocument> GetTextDocumentOrThrowAsync(this Solution solution, DocumentId documentId) =>
        await solution.GetTextDocumentAsync(documentId).ConfigureAwait(false)
        ?? throw new ApplicationException($"Cannot find addition document for id {documentId} in solution {solution}");

    /// <summary>
    /// For example, project Script with id 42 gives Script_42.
    /// </summary>
    public static string GenerateAssemblyName(string projectName, string uniqueAssemblyId) =>
        $"{projectName}_{uniqueAssemblyId}";
}
