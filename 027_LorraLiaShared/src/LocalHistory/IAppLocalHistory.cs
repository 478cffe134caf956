/*
 * Contract for a file history store with a repository root and a current scope path. Writes,
 * deletes and tracked-file registrations go through it, Commit turns a request into a revision
 * info, and the query methods read revisions, changes, file and directory snapshots and stats by
 * path, the Pending variants without a revision id.
 */
using System.Collections.Generic;
using TordaLor.IO;

namespace LorraLia.Shared.LocalHistory;

public interface IAppLocalHistory
{
    OSPath RepositoryRootPath { get; }
    OSPath ScopePath { get; }

    /// <summary>
    /// Returns an IAppLocalHistory, so the result can itself enter a further scope.
    /// </summary>
    IAppLocalHistory EnterScope(OSPath relativePath);

    IAppLocalHistoryTrackedFile RegisterTrackedFile(AppLocalHistoryTrackedFileRegistration registration);
    IAppLocalHistoryTrackedFile RegisterTrackedTextFile(AppLocalHistoryTrackedTextFileRegistration registration);

    void EnsureDirectory(OSPath path);
    void WriteText(OSPath path, string content);
    void WriteBytes(OSPath path, byte[] content);
    void Delete(OSPath path);
    bool Exists(OSPath path);
    bool HasPendingChanges();
    bool HasPendingChanges(OSPath path);

    AppLocalHistoryRevisionInfo Commit(AppLocalHistoryCommitRequest request);

    IReadOnlyList<AppLocalHistoryRevisionInfo> GetRevisions(OSPath path);
    IReadOnlyList<AppLocalHistoryChangeInfo> GetChanges(AppLocalHistoryRevisionId revisionId, OSPath path);
    AppLocalHistoryFileSnapshot GetFileSnapshot(OSPath path, AppLocalHistoryRevisionId revisionId);
    AppLocalHistoryFileSnapshot GetPendingFileSnapshot(OSPath path);
    IReadOnlyList<AppLocalHistoryDirectoryEntrySnapshot> GetDirectorySnapshot(OSPath path, AppLocalHistoryRevisionId revisionId);
    IReadOnlyList<AppLocalHistoryDirectoryEntrySnapshot> GetPendingDirectorySnapshot(OSPath path);
    AppLocalHistoryNodeStats GetStats(OSPath path);
}
