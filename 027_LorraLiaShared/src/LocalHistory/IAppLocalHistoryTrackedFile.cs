/*
 * Handle to one tracked file: its path can be moved, and its state captured, committed or restored
 * by revision id; it is disposable.
 */
using System;
using TordaLor.IO;

namespace LorraLia.Shared.LocalHistory;

public interface IAppLocalHistoryTrackedFile : IDisposable
{
    OSPath Path { get; }

    void UpdatePath(OSPath path);
    void Capture();
    AppLocalHistoryRevisionInfo Commit(AppLocalHistoryCommitRequest request);
    void Restore(AppLocalHistoryRevisionId revisionId);
}
