/*
 * Defines a disposable contract for a repository in one directory: setting it up, checking
 * validity and pending changes, committing, going back to earlier commits, and managing its ignore
 * file.
 */
using System;
using System.IO;
using LibGit2Sharp;

namespace LorraLia.Shared.Git
{
    public interface IGitRepository : IDisposable
    {
        DirectoryInfo RepositoryDirectory { get; }

        void Init();

        bool IsValid();

        bool IsDirty();

        void Commit(string message);
        
        /// <summary>
        /// ResetMode from LibGit2Sharp selects a soft, mixed or hard reset.
        /// </summary>
        void ResetToCommit(string commitId, ResetMode resetMode);

        void RollbackToCommit(string commitId);

        FileInfo GitIgnoreFile { get; }
        
        void InitGitIgnore();

        bool IsIgnored(FileSystemInfo fileSystemInfo);
    }
}
