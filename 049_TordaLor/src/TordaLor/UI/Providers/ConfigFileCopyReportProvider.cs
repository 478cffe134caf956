/*
 * Copies the application's config file into a report directory and records it as an unattached
 * exception report item. A fresh provider comes from the factory, and only a file-backed provider
 * has a path to copy. Failures never escape: an error while copying is logged with the provider
 * and path, and an error before the path is known goes to the outer handler. In both cases no item
 * is added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.UI.Providers
{
    internal sealed partial class ConfigFileCopyReportProvider : IExceptionReportItemProvider
    {
        private static readonly IFluentLog Log = typeof(ConfigFileCopyReportProvider).PrepareLogger();

        private readonly IFactory<IConfigProvider> configProvider;

        public ConfigFileCopyReportProvider(IFactory<IConfigProvider> configProvider)
        {
            this.configProvider = configProvider;
        }

        private void TryProcessConfigInFile(DirectoryInfo directoryInfo, IList<ExceptionReportItem> items)
        {
            try
            {
                var provider = configProvider.Create();
                // Other provider kinds have no file on disk, so they produce no item.
                if (provider is not ConfigProviderFromFile specificProvider)
                {
                    return;
                }
                
                var configFilePath = specificProvider.ConfigFilePath;
                try
                {
                    // A missing config file is skipped silently and adds no item.
                    if (!File.Exists(configFilePath))
                    {
                        return;
                    }

                    Log.Debug("Adding config file to report");
                    // The copy keeps the source file name inside the report directory, so
                    // C:\x\config.json becomes <report dir>\config.json.
                    var attachment = new FileInfo(Path.Combine(directoryInfo.FullName, Path.GetFileName(configFilePath)));
                    Log.Debug(() => $"Copying {configFilePath} => {attachment.FullName}");
                    // This File.Copy overload does not overwrite, so an existing file of the same
                    // name throws here and lands in the inner catch with no item added.
                    File.Copy(configFilePath, attachment.FullName);
                    items.Add(new ExceptionReportItem
                    {
                        Description = $"Config file at {configFilePath}",
                        Attachment = attachment,
                        Attached = false,
                    });
                }
                catch (Exception e)
                {
                    Log.Warn($"Failed to process config {provider} in file {configFilePath}", e);
                }
            }
            catch (Exception e)
            {
                Log.Warn($"Unexpected exception while processing exception config files", e);
            }
        }
    }
}
