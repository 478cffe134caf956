using Microsoft.CodeAnalysis;

namespace LorraLia.Repl.Scaffolding;

/// <summary>
/// Document ids compare by their GUID; the debug name does not count.
/// </summary>
public sealed class DocumentIdComparer : IEqualityComparer<DocumentId>
{
    public static DocumentIdComparer Instance { get; } = new();

    public bool Equals(DocumentId x, DocumentId y) => x?.Id == y?.Id && x?.ProjectId.Id == y?.ProjectId.Id;

    public int GetHashCode(DocumentId obj) => obj.Id.GetHashCode();
}

/// <summary>
/// Project ids compare by their GUID; the debug name does not count.
/// </summary>
public sealed class ProjectIdComparer : IEqualityComparer<ProjectId>
{
    public static ProjectIdComparer Instance { get; } = new();

    public bool Equals(ProjectId x, ProjectId y) => x?.Id == y?.Id;

    public int GetHashCode(ProjectId obj) => obj.Id.GetHashCode();
}

public static class WorkspaceChangeKindExtensions
{
    /// <summary>
    /// Whether the workspace accepts the edit behind a change of the given kind.
    /// </summary>
    public static bool CanApplyChange(this Workspace workspace, WorkspaceChangeKind changeKind)
    {
        return changeKind switch
        {
            WorkspaceChangeKind.DocumentAdded => workspace.CanApplyChange(ApplyChangesKind.AddDocument),
            WorkspaceChangeKind.DocumentRemoved => workspace.CanApplyChange(ApplyChangesKind.RemoveDocument),
            WorkspaceChangeKind.DocumentChanged or WorkspaceChangeKind.DocumentInfoChanged => workspace.CanApplyChange(ApplyChangesKind.ChangeDocument),
            WorkspaceChangeKind.AdditionalDocumentAdded => workspace.CanApplyChange(ApplyChangesKind.AddAdditionalDocument),
            WorkspaceChangeKind.AdditionalDocumentRemoved => workspace.CanApplyChange(ApplyChangesKind.RemoveAdditionalDocument),
            WorkspaceChangeKind.AdditionalDocumentChanged => workspace.CanApplyChange(ApplyChangesKind.ChangeAdditionalDocument),
            WorkspaceChangeKind.ProjectAdded => workspace.CanApplyChange(ApplyChangesKind.AddProject),
            WorkspaceChangeKind.ProjectRemoved => workspace.CanApplyChange(ApplyChangesKind.RemoveProject),
            _ => true
        };
    }
}

public static class VersionStampCompareExtensions
{
    /// <summary>
    /// Orders stamps by the time they were made, then by their global version.
    /// </summary>
    public static int CompareTo(this VersionStamp versionStamp, VersionStamp other)
    {
        var byTime = versionStamp.GetLastModified().CompareTo(other.GetLastModified());
        return byTime != 0 ? byTime : versionStamp.GetGlobalVersion().CompareTo(other.GetGlobalVersion());
    }
}
