/*
 * Looks up a document in a Roslyn project by id and throws instead of returning null. If a
 * debugger is attached, it pauses there first so the failed lookup can be inspected.
 */
using System.Diagnostics;
using Microsoft.CodeAnalysis;

namespace LorraLia.Web.Repl.Scaffolding;

public static class ProjectExtensions
{
    public static Document GetDocumentOrThrow(this Project project, DocumentId documentId)
    {
        var document = project.GetDocument(documentId);
        if (document == null)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
            throw new ArgumentException($"Failed to find document by Id {documentId}, project: {project}");
        }

        return document;
    }
}
