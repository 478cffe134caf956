using System.Collections.Generic;
using System.IO;

namespace TordaLor.UI.Providers
{
    internal sealed partial class ConfigFileCopyReportProvider
    {
        public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo targetDirectory)
        {
            var items = new List<ExceptionReportItem>();
            TryProcessConfigInFile(targetDirectory, items);
            return items;
        }
    }

    /// <summary>
    /// Both the settings as the provider holds them and the settings file itself.
    /// </summary>
    internal sealed partial class ConfigFileExporter
    {
        public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo targetDirectory)
        {
            var items = new List<ExceptionReportItem>();
            ExportConfigViaFactory(targetDirectory, items);
            ExportConfigFileFromFactory(targetDirectory, items);
            return items;
        }
    }
}
