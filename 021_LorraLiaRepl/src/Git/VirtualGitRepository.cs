/*
 * IGitRepository whose operations do nothing. It always reports valid and dirty, never sets
 * RepositoryDirectory or GitIgnoreFile, and decides ignores by the Hidden attribute alone.
 */
using System.IO;
using LibGit2Sharp;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Git;

public class VirtualGitRepository : DisposableReactiveObject, IGitRepository
{
    public DirectoryInfo RepositoryDirectory { get; }

    public void Init() { }

    public bool IsValid() { return true; }

    public bool IsDirty() { return true; }

    public void Commit(string message) { }

    public void ResetToCommit(string commitId, ResetMode resetMode) { }

    public void RollbackToCommit(string commitId) { }

    public FileInfo GitIgnoreFile { get; }

    public void InitGitIgnore() { }

    /// <summary>
    /// No gitignore is consulted: any file or directory marked Hidden counts as ignored.
    /// </summary>
    public bool IsIgnored(FileSystemInfo fileSystemInfo) => fileSystemInfo.Attributes.HasFlag(FileAttributes.Hidden);
}
