/*
 * Acts as an exception report item provider that contributes nothing, so a report built with it
 * gains no attachments from this source.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Versioning;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.UI.Providers;

[SupportedOSPlatform("windows")]
internal sealed class ClockedReportProvider : IExceptionReportItemProvider
{
    private readonly IClock clock;
    private static readonly IFluentLog Log = typeof(ClockedReportProvider).PrepareLogger();

    public ClockedReportProvider(IClock clock)
    {
        this.clock = clock;
    }

    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo outputDirectory)
    {
        // Because of yield break, enumerating the result gives an empty sequence and the output
        // directory is never touched.
        yield break;
    }
}
