/*
 * Contract for a git working directory: init, validity and dirty checks, commit, reset and
 * rollback by commit id, and gitignore handling.
 */
using System.IO;
using LibGit2Sharp;

namespace LorraLia.Repl.Git;

public interface IGitRepository : IDisposable
{
    DirectoryInfo RepositoryDirectory { get; }

    void Init();

    bool IsValid();

    bool IsDirty();

    void Commit(string message);

    void ResetToCommit(string commitId, ResetMode resetMode);

    void RollbackToCommit(string commitId);

    FileInfo GitIgnoreFile { get; }

    void InitGitIgnore();

    bool IsIgnored(FileSystemInfo fileSystemInfo);
}
