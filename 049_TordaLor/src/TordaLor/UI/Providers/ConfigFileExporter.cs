/*
 * Adds configuration files to an exception report as ExceptionReportItem entries with Attached set
 * to false. Both methods ask the factory for a config provider and act only when it is a
 * ConfigProviderFromFile; for any other provider they return without adding an item. One method
 * writes the provider's raw content to exported-config.json in the target folder. The other copies
 * the backing config file there under its original name. Failures are logged as warnings and
 * swallowed, so a config problem does not stop the rest of the report.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Logging;

namespace TordaLor.UI.Providers;

internal sealed partial class ConfigFileExporter : IExceptionReportItemProvider
{
    private static readonly IFluentLog Logger = typeof(ConfigFileExporter).PrepareLogger();
    private readonly IFactory<IConfigProvider> configProviderFactory;

    public ConfigFileExporter(IFactory<IConfigProvider> configProviderFactory)
    {
        this.configProviderFactory = configProviderFactory;
    }

    private void ExportConfigViaFactory(DirectoryInfo targetFolder, IList<ExceptionReportItem> reportItems)
    {
            try
            {
                var fileConfigProvider = configProviderFactory.Create() as ConfigProviderFromFile;
                if (fileConfigProvider == null)
                {
                    return;
                }
                Logger.Debug("Exporting raw config to file...");
                var tmpDestination = new FileInfo(Path.Combine(targetFolder.FullName, "exported-config.json"));
                Logger.Debug(() => $"Saving config to {tmpDestination.FullName}");

                fileConfigProvider.SaveToFile(tmpDestination);
                    // The item is added only after SaveToFile returns, so a failed save leaves
                    // reportItems unchanged and only produces the warning below.
                    reportItems.Add(
                        new ExceptionReportItem
                        {
                            Description = "Config Provider (raw json content which is passed to IConfig instance)",
                            Attachment = tmpDestination,
                            Attached = false
                        });

            }
            catch (Exception ex)
            {
                Logger.Warn("Failed to export config, will skip it", ex);
            }
        }

    /// <summary>
    /// The outer try covers creating the provider and reading ConfigFilePath. The inner try covers
    /// the file work, so its warning can name both the provider and the path.
    /// </summary>
    private void ExportConfigFileFromFactory(DirectoryInfo targetFolder, IList<ExceptionReportItem> reportItems)
    {
        try
        {
            var configProvider = configProviderFactory.Create();
            if (configProvider is not ConfigProviderFromFile configProviderFromFile)
            {
                return;
            }
            var configFile = configProviderFromFile.ConfigFilePath;
            try
            {
                // A missing source file is not treated as an error: the method returns with no
                // item and no log entry.
                if (!File.Exists(configFile))
                {
                    return;
                }
                Logger.Debug("Copying config file...");
                var destination = new FileInfo(Path.Combine(targetFolder.FullName, Path.GetFileName(configFile)));
                Logger.Debug(() => $"Copying config file to {destination.FullName}");

                // File.Copy is called without the overwrite flag, so it throws if targetFolder
                // already holds a file of that name. The inner catch logs it and no item is added.
                File.Copy(configFile, destination.FullName);
                    reportItems.Add(
                        new ExceptionReportItem
                        {
                            Description = $"Config file: {configFile}",
                            Attachment = destination,
                            Attached = false
                        });

            }
            catch (Exception ex)
            {
                Logger.Warn($"Failed to export {configProvider} config:`{configFile}", ex);
            }
        }
        catch (Exception ex)
        {
            Logger.Warn("Failed to export config file from config provider, will skip it", ex);
        }

    }
}
