/*
 * Immutable records that carry the inputs and outputs of refreshing and exporting an AI guidance
 * pack. They cover the docs repository checkout and commit, the guidance folder's files, the
 * refresh options with a snapshot of MCP server status, and the results of a refresh, a folder
 * export and an archive export.
 */
using System;
using System.IO;

namespace LorraLia.UI.AI.Services;

public sealed record LorraLiaAiDocsRepositoryContext(
    DirectoryInfo Directory,
    Uri RepositoryUri,
    string CommitSha,
    DateTimeOffset? CommitDateUtc,
    string CommitSubject)
{
    /// <summary>
    /// When CommitSha is null, empty or whitespace, the label falls back to the repository URI;
    /// otherwise the commit handle is formatted by LocalLorraLiaAiDocsRepository.
    /// </summary>
    public string DisplayLabel => string.IsNullOrWhiteSpace(CommitSha)
        ? RepositoryUri.ToString()
        : LocalLorraLiaAiDocsRepository.DescribeCommitHandle(CommitSha);
}

public sealed record LorraLiaAiGuidanceContext(
    LorraLiaAiDocsRepositoryContext DocsContext,
    DirectoryInfo AiDirectory,
    FileInfo ManagedAgentsFile,
    FileInfo ReadmeFile,
    DirectoryInfo DocsSnapshotDirectory,
    FileInfo ManifestFile,
    FileInfo McpStatusFile);

public sealed record LorraLiaAiGuidanceRefreshOptions(
    bool RefreshDocsRepository,
    LorraLiaAiGuidanceMcpSnapshot Mcp,
    DateTimeOffset? GeneratedAtUtc);

public sealed record LorraLiaAiGuidanceMcpSnapshot(
    bool IsRunning,
    string LoopbackEndpointUrl,
    string WslHostEndpointUrl,
    string ValidationSummary);

public sealed record LorraLiaAiGuidanceRefreshResult(
    LorraLiaAiGuidanceContext Context,
    DateTimeOffset GeneratedAtUtc);

public sealed record LorraLiaAiGuidanceFolderExportResult(
    DirectoryInfo PackDirectory);

public sealed record LorraLiaAiGuidanceExportResult(
    FileInfo ArchiveFile);
