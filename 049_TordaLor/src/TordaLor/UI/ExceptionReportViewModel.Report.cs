namespace TordaLor.UI;

internal sealed partial class ExceptionReportViewModel
{
    private void PrepareReport()
    {
        try
        {
            Status = "Preparing report";
            ExceptionReportCollector.Collect(config, appArguments, clock.Now, reportItems, x => Status = x);
            Status = null;
        }
        finally
        {
            IsReady = true;
        }
    }
}
