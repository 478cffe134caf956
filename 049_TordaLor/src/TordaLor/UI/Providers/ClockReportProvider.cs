/*
 * Contributes nothing to an exception report: Prepare returns an empty sequence and writes nothing
 * to the target directory, and the injected clock is only kept in a field.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Versioning;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.UI.Providers;

[SupportedOSPlatform("windows")]
internal sealed class ClockReportProvider : IExceptionReportItemProvider
{
    private static readonly IFluentLog Log = typeof(ClockReportProvider).PrepareLogger();
    private readonly IClock clock;

    public ClockReportProvider(IClock clock)
    {
        this.clock = clock;
    }

    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo targetDirectory)
    {
        yield break;
    }
}
