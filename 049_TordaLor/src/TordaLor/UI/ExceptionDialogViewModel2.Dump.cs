using System;
using System.IO;
using DynamicData;

namespace TordaLor.UI;

internal sealed partial class ExceptionDialogViewModel2
{
    private static void DumpExceptionData(DirectoryInfo directory, ISourceList<ExceptionReportItem> reportItems, Exception exception)
    {
        ExceptionReportCollector.DumpExceptionData(directory, reportItems, exception);
    }
}
