using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace LorraLia.UI.AI.Services;

/// <summary>
/// Provides doc-pack context for the current LorraLia AI session.
/// </summary>
public interface ILorraLiaAiGuidanceService
{
    /// <summary>
    /// Resolves the best available doc-pack context for the current session.
    /// </summary>
    /// <param name="refreshDocsRepository">When <c>true</c>, refreshes the bundled docs repository before resolving context.</param>
    /// <param name="cancellationToken">Cancellation token for the resolve operation.</param>
    /// <returns>The resolved doc-pack context.</returns>
    Task<LorraLiaAiGuidanceContext> ResolveContextAsync(bool refreshDocsRepository = false, CancellationToken cancellationToken = default);

    /// <summary>
    /// Resolves a cached doc-pack context without triggering network access or local doc generation.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token for the resolve operation.</param>
    /// <returns>The resolved doc-pack context.</returns>
    Task<LorraLiaAiGuidanceContext> ResolveExistingContextAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Refreshes the bundled docs repository and regenerates the local AI pack.
    /// </summary>
    /// <param name="options">Optional refresh options.</param>
    /// <param name="cancellationToken">Cancellation token for the refresh operation.</param>
    /// <returns>The refresh result.</returns>
    Task<LorraLiaAiGuidanceRefreshResult> RefreshAsync(LorraLiaAiGuidanceRefreshOptions? options = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Copies the current AI doc pack into a destination directory.
    /// </summary>
    /// <param name="destinationDirectory">Directory that should receive the exported pack contents.</param>
    /// <param name="cancellationToken">Cancellation token for the export operation.</param>
    /// <returns>A value describing the exported project file and pack directory.</returns>
    Task<LorraLiaAiGuidanceFolderExportResult> ExportPackFolderAsync(DirectoryInfo destinationDirectory, CancellationToken cancellationToken = default);

    /// <summary>
    /// Copies the supplied AI doc-pack context into a destination directory.
    /// </summary>
    /// <param name="destinationDirectory">Directory that should receive the exported pack contents.</param>
    /// <param name="context">The doc-pack context to export.</param>
    /// <param name="cancellationToken">Cancellation token for the export operation.</param>
    /// <returns>A value describing the exported project file and pack directory.</returns>
    Task<LorraLiaAiGuidanceFolderExportResult> ExportPackFolderAsync(DirectoryInfo destinationDirectory, LorraLiaAiGuidanceContext context, CancellationToken cancellationToken = default);

    /// <summary>
    /// Packages the current AI doc pack into an archive.
    /// </summary>
    /// <param name="archiveFile">Archive file to create.</param>
    /// <param name="cancellationToken">Cancellation token for the export operation.</param>
    /// <returns>A value describing the exported archive and temporary pack directory.</returns>
    Task<LorraLiaAiGuidanceExportResult> ExportPackArchiveAsync(FileInfo archiveFile, CancellationToken cancellationToken = default);

    /// <summary>
    /// Packages the supplied AI doc-pack context into an archive.
    /// </summary>
    /// <param name="archiveFile">Archive file to create.</param>
    /// <param name="context">The doc-pack context to export.</param>
    /// <param name="cancellationToken">Cancellation token for the export operation.</param>
    /// <returns>A value describing the exported archive and temporary pack directory.</returns>
    Task<LorraLiaAiGuidanceExportResult> ExportPackArchiveAsync(FileInfo archiveFile, LorraLiaAiGuidanceContext context, CancellationToken cancellationToken = default);

    /// <summary>
    /// Copies the current doc pack into the given C# project. The result reports the project file
    /// that was used and the pack directory it received.
    /// </summary>
    Task<LorraLiaAiGuidanceProjectCopyResult> CopyPackToCsharpProjectAsync(FileInfo projectFile, CancellationToken cancellationToken = default);
    /// <summary>
    /// Same as the project copy above, but exports the supplied context instead of resolving the
    /// current one.
    /// </summary>
    Task<LorraLiaAiGuidanceProjectCopyResult> CopyPackToCsharpProjectAsync(FileInfo projectFile, LorraLiaAiGuidanceContext context, CancellationToken cancellationToken = default);
    /// <summary>
    /// Copies the current doc pack into a project reached through the given solution file.
    /// ProjectFile in the result may be null if no project was used.
    /// </summary>
    Task<LorraLiaAiGuidanceProjectCopyResult> CopyPackToSolutionProjectAsync(FileInfo solutionFile, CancellationToken cancellationToken = default);
    /// <summary>
    /// Same as the solution copy above, but exports the supplied context instead of resolving the
    /// current one.
    /// </summary>
    Task<LorraLiaAiGuidanceProjectCopyResult> CopyPackToSolutionProjectAsync(FileInfo solutionFile, LorraLiaAiGuidanceContext context, CancellationToken cancellationToken = default);
}
