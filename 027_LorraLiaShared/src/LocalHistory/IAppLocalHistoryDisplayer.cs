/*
 * Shows local history: a dialog built from window args, or a single-file view whose refresh and
 * apply callbacks are optional and default to null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TordaLor.IO;

namespace LorraLia.Shared.LocalHistory;

public interface IAppLocalHistoryDisplayer
{
    Task ShowDialog(AppLocalHistoryWindowArgs args, CancellationToken cancellationToken = default);

    Task ShowForSingleFile(
        IAppLocalHistory history,
        OSPath path,
        string title,
        Action refreshPendingState = null,
        Action<AppLocalHistoryRevisionInfo, string> applyRevision = null,
        CancellationToken cancellationToken = default);
}
