/*
 * Edits a Roslyn workspace through one path: each change builds a new immutable Solution from
 * CurrentSolution and applies it only if it differs. Host workspaces are refused, and so are
 * change kinds the workspace cannot apply. Document edits first ask GetDocumentKind whether an id
 * is a regular or an additional document, then call the matching Solution method. Other helpers
 * watch WorkspaceChanged and test whether an event concerns a given document or project.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.CodeAnalysis;
using TordaLor.IO;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Scaffolding;

public static class WorkspaceExtensions
{
    public static AnnotatedBoolean IsDocumentRelatedChange(this WorkspaceChangeEventArgs args, DocumentId documentId)
    {
        // An event that names a document is compared by id. A project-level event counts if that
        // project in NewSolution contains the document, so one project change concerns all of its
        // documents. GetProjectOrThrow throws if NewSolution lacks the project.
        return args.DocumentId != null
            ? DocumentIdComparer.Instance.Equals(args.DocumentId, documentId)
            : args.ProjectId != null && args.NewSolution.GetProjectOrThrow(args.ProjectId).DocumentIds.Contains(documentId, DocumentIdComparer.Instance);
    }

    public static AnnotatedBoolean IsProjectRelatedChange(this WorkspaceChangeEventArgs args, ProjectId projectId)
    {
        // Mirrors IsDocumentRelatedChange: a project id is compared directly, and a document-only
        // event is traced to its owning project through NewSolution.
        return args.ProjectId != null
            ? ProjectIdComparer.Instance.Equals(args.ProjectId, projectId)
            : args.DocumentId != null && ProjectIdComparer.Instance.Equals(args.NewSolution.GetDocumentOrThrow(args.DocumentId).Project.Id, projectId);
    }

    public static void ApplyChanges(this Workspace workspace, Solution updatedSolution) => workspace.TryApplyChanges(updatedSolution);

    public static int GetWorkspaceVersion(this Workspace workspace) => workspace.CurrentSolution.GetWorkspaceVersion();

    public static int GetWorkspaceVersion(this Solution solution) => solution.WorkspaceVersion;

    /// <summary>
    /// The handler is attached on each subscription and detached when that subscription is
    /// disposed.
    /// </summary>
    public static IObservable<WorkspaceChangeEventArgs> WhenChanged(this Workspace workspace) => Observable
        .FromEventPattern<WorkspaceChangeEventArgs>(x => workspace.WorkspaceChanged += x, x => workspace.WorkspaceChanged -= x)
        .Select(x => x.EventArgs);

    public static void OnMetadataReferencesChanged(this Workspace workspace, ProjectId projectId, IReadOnlyList<MetadataReference> metadataReferences)
    {
        // Replaces the project's whole reference list with the given one rather than adding to it;
        // a missing project throws.
        workspace.UpdateSolution(projectId, (solution, projectId) =>
        {
            var project = solution.GetProjectOrThrow(projectId);
            return solution.WithProjectMetadataReferences(project.Id, metadataReferences);
        });
    }

    public static void RemoveTextDocument(this Workspace workspace, DocumentId documentId)
    {
        // Throws when the id is in neither list, before anything is removed.
        var documentKind = workspace.GetDocumentKind(documentId);
        switch (documentKind)
        {
            case TextDocumentKind.Document:
                workspace.UpdateSolution(documentId, (solution, documentId) => solution.RemoveDocument(documentId));
                break;
            case TextDocumentKind.AdditionalDocument:
                workspace.UpdateSolution(documentId, (solution, documentId) => solution.RemoveAdditionalDocument(documentId));
                break;
            default: throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Checks regular documents before additional ones and throws if neither holds the id, so the
    /// switches that use it never meet an unknown id.
    /// </summary>
    public static TextDocumentKind GetDocumentKind(this Workspace workspace, DocumentId documentId) => workspace.CurrentSolution.GetDocumentKind(documentId);

    public static TextDocumentKind GetDocumentKind(this Solution solution, DocumentId documentId)
    {
        var document = solution.GetDocument(documentId);
        if (document is not null)
        {
            return TextDocumentKind.Document;
        }

        var additionalDocument = solution.GetAdditionalDocument(documentId);
        if (additionalDocument is not null)
        {
            return TextDocumentKind.AdditionalDocument;
        }

        throw new ApplicationException($"Cannot find document for id {documentId} in solution {solution}");
    }

    /// <summary>
    /// These overloads go by static type alone: a Document counts as regular and any other
    /// TextDocument as additional, without looking in a solution.
    /// </summary>
    public static TextDocumentKind GetDocumentKind(this Document textDocument) => TextDocumentKind.Document;
    public static TextDocumentKind GetDocumentKind(this TextDocument textDocument) => TextDocumentKind.AdditionalDocument;

    /// <summary>
    /// Files whose OSPath reports csx are parsed as scripts, others as regular C#. The text is
    /// versioned with the current UTC time.
    /// </summary>
    public static DocumentId AddTextDocument(this Workspace workspace, ProjectId projectId, OSPath filePath, Microsoft.CodeAnalysis.Text.SourceText sourceText)
    {
        var documentId = DocumentId.CreateNewId(projectId);
        // This goes through the overload with an explicit kind, so it is added as a Document.
        workspace.AddTextDocument(
            DocumentInfo.Create(
                id: documentId,
                name: filePath.BaseName,
                folders: null,
                sourceCodeKind: filePath.IsCsx ? SourceCodeKind.Script : SourceCodeKind.Regular,
                loader: TextLoader.From(TextAndVersion.Create(sourceText, VersionStamp.Create(DateTime.UtcNow))),
                filePath: filePath,
                isGenerated: false), TextDocumentKind.Document);
        return documentId;
    }

    public static void AddTextDocument(this Workspace workspace, DocumentInfo documentInfo, TextDocumentKind newDocumentKind)
    {
        switch (newDocumentKind)
        {
            case TextDocumentKind.Document:
                workspace.AddDocument(documentInfo);
                break;
            case TextDocumentKind.AdditionalDocument:
                workspace.AddAdditionalDocument(documentInfo);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public static void AddTextDocument(this Workspace workspace, DocumentInfo documentInfo)
    {
        // Only non-C# kinds are accepted, and they become additional documents; Regular or Script
        // info must use the overload that takes an explicit kind.
        if (documentInfo.SourceCodeKind is SourceCodeKind.Regular or SourceCodeKind.Script)
        {
            throw new ApplicationException($"Could not add csharp document automatically, documentInfo: {documentInfo}");
        }

        workspace.AddAdditionalDocument(documentInfo);
    }

    public static void AddProjectReference(this Workspace workspace, ProjectId projectId, ProjectReference projectReference) => workspace.UpdateSolution((sln) => sln.AddProjectReference(projectId, projectReference), WorkspaceChangeKind.ProjectChanged, projectId);

    public static void RemoveProjectReference(this Workspace workspace, ProjectId projectId, ProjectReference projectReference) => workspace.UpdateSolution((sln) => sln.RemoveProjectReference(projectId, projectReference),
        WorkspaceChangeKind.ProjectChanged, projectId);

    public static void RemoveProject(this Workspace workspace, ProjectId projectId) => workspace.UpdateSolution((sln) => sln.RemoveProject(projectId), WorkspaceChangeKind.ProjectRemoved, projectId);

    /// <summary>
    /// The text setter is chosen by kind, so replacing the text never moves a document between the
    /// regular and additional lists.
    /// </summary>
    public static void UpdateTextDocument(this Workspace workspace, DocumentId documentId, Microsoft.CodeAnalysis.Text.SourceText sourceText)
    {
        switch (workspace.GetDocumentKind(documentId))
        {
            case TextDocumentKind.Document:
                workspace.UpdateSolution(documentId, (solution, documentId) => solution.WithDocumentText(documentId, sourceText));
                break;
            case TextDocumentKind.AdditionalDocument:
                workspace.UpdateSolution(documentId, (solution, documentId) => solution.WithAdditionalDocumentText(documentId, sourceText));
                break;
            default: throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Host and kindless workspaces are refused, and the transformation runs on the current
    /// snapshot. Reference inequality then decides whether anything changed, and only in that case
    /// do the hooks run around ApplyChanges, each getting both snapshots and the data.
    /// </summary>
    public static void UpdateSolution<TData>(this Workspace workspace, TData data, Func<Solution, TData, Solution> transformation, bool mayRaiseEvents = true, Action<Solution, Solution, TData> onBeforeUpdate = null, Action<Solution, Solution, TData> onAfterUpdate = null)
    {
        if (workspace.Kind is null or WorkspaceKind.Host)
        {
            throw new ApplicationException($"Solution updates are not permitted for host workspace ({workspace.GetType().Name})");
        }

        var currentSolution = workspace.CurrentSolution;
        var transformedSolution = transformation(currentSolution, data);
        if (transformedSolution != currentSolution)
        {
            onBeforeUpdate?.Invoke(currentSolution, transformedSolution, data);
            workspace.ApplyChanges(transformedSolution);
            onAfterUpdate?.Invoke(currentSolution, transformedSolution, data);
        }
    }

    public static void UpdateSolution(this Workspace workspace, Func<Solution, Solution> transformation, WorkspaceChangeKind changeKind, ProjectId projectId = null, DocumentId documentId = null, Action<Solution, Solution> onBeforeUpdate = null, Action<Solution, Solution> onAfterUpdate = null)
    {
        // CanApplyChange is checked first. The Solution-only callbacks are adapted to the generic
        // overload by ignoring the (projectId, documentId) data, which serves only to build the
        // error message below.
        if (workspace.CanApplyChange(changeKind))
        {
            Solution SolutionTransformation(Solution currentSolution, (ProjectId projectId, DocumentId documentId) _) => transformation(currentSolution);
            void BeforeUpdate(Solution oldSolution, Solution newSolution, (ProjectId projectId, DocumentId documentId) _) => onBeforeUpdate?.Invoke(oldSolution, newSolution);
            void AfterUpdate(Solution oldSolution, Solution newSolution, (ProjectId projectId, DocumentId documentId) _) => onAfterUpdate?.Invoke(oldSolution, newSolution);

            workspace.UpdateSolution((projectId, documentId), SolutionTransformation, onBeforeUpdate: BeforeUpdate, onAfterUpdate: AfterUpdate);
        }
        else
        {
            // With only projectId P set, the message reads "Cannot apply change of type
            // ProjectChanged, projectId: P".
            var additionalInfo = "";
            if (projectId != null)
            {
                additionalInfo += $", projectId: {projectId}";
            }

            if (documentId != null)
            {
                additionalInfo += $", documentId: {documentId}";
            }

            throw new NotSupportedException($"Cannot apply change of type {changeKind}{additionalInfo}");
        }
    }

    public static void AddDocument(this Workspace workspace, DocumentInfo documentInfo) => UpdateSolution(workspace, (sln) => sln.AddDocument(documentInfo), WorkspaceChangeKind.DocumentAdded, documentInfo.Id.ProjectId, documentInfo.Id);

    public static DocumentId AddDocument(this Workspace workspace, ProjectId projectId, string filePath, Microsoft.CodeAnalysis.Text.SourceText text)
    {
        var documentId = DocumentId.CreateNewId(projectId);
        // The document is always marked Regular, whatever the file extension.
        workspace.AddDocument(DocumentInfo.Create(documentId, filePath, filePath: filePath, loader: TextLoader.From(TextAndVersion.Create(text, VersionStamp.Create())), sourceCodeKind: SourceCodeKind.Regular));
        return documentId;
    }

    public static void AddAdditionalDocument(this Workspace workspace, DocumentInfo documentInfo) => workspace.UpdateSolution((sln) => sln.AddAdditionalDocument(documentInfo), WorkspaceChangeKind.AdditionalDocumentAdded, documentInfo.Id.ProjectId, documentInfo.Id);

    public static DocumentId AddAdditionalDocument(this Workspace workspace, ProjectId projectId, string name, Microsoft.CodeAnalysis.Text.SourceText text)
    {
        var documentId = DocumentId.CreateNewId(projectId);
        // The name doubles as the file path.
        workspace.AddAdditionalDocument(DocumentInfo.Create(documentId, name, filePath: name, loader: TextLoader.From(TextAndVersion.Create(text, VersionStamp.Create()))));
        return documentId;
    }

    public static void UpdateTextDocumentPath(this Workspace workspace, DocumentId documentId, OSPath newFilePath)
    {
        // Moves a document by removing it and re-adding it under the same id with the new path,
        // its current text and its folders; the name becomes the file-name part of the old name.
        // The text is read synchronously inside the transformation, and GetDocumentOrThrow throws
        // for additional documents.
        workspace.UpdateSolution(documentId,
            (currentSolution, documentId) =>
            {
                var document = currentSolution.GetDocumentOrThrow(documentId);
                var sourceText = document.GetTextSynchronously();

                var updatedSolution = currentSolution;
                updatedSolution = updatedSolution.RemoveDocument(documentId);
                updatedSolution = updatedSolution.AddDocument(
                    documentId,
                    Path.GetFileName(document.Name),
                    folders: document.Folders,
                    text: sourceText,
                    filePath: newFilePath);
                return updatedSolution;
            });
    }
}
