/*
 * Copies the file behind the current configuration provider into an exception report's output
 * directory and records it as a report item. Each call creates a provider from the injected
 * factory. Only a ConfigProviderFromFile whose path exists on disk leads to a copy. Any failure is
 * logged as a warning instead of reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.UI.Providers;

internal sealed partial class ConfigFileExceptionProvider : IExceptionReportItemProvider
{
    private static readonly IFluentLog Log = typeof(ConfigFileExceptionProvider).PrepareLogger();

    private readonly IFactory<IConfigProvider> configProviderFactory;

    public ConfigFileExceptionProvider(IFactory<IConfigProvider> configProviderFactory)
    {
        this.configProviderFactory = configProviderFactory;
    }

    private void AttachConfigFile(DirectoryInfo outputDirectory, IList<ExceptionReportItem> items)
    {
        try
        {
            var configProvider = configProviderFactory.Create();
            if (!(configProvider is ConfigProviderFromFile fileConfigProvider))
            {
                return;
            }
            var configFilePath = fileConfigProvider.ConfigFilePath;
            // The inner try lets the warning name both the provider and the path; failures while
            // creating the provider surface in the outer handler instead.
            try
            {
                if (!File.Exists(configFilePath))
                {
                    return;
                }
                Log.Debug("Current config file is backed by file, will save its content as a report attachment");
                var targetFile = new FileInfo(Path.Combine(outputDirectory.FullName, Path.GetFileName(configFilePath)));
                // File.Copy without an overwrite flag throws if a file with that name already
                // exists in the output directory; that lands in the inner catch and no item is
                // added.
                File.Copy(configFilePath, targetFile.FullName);
                
                // The item is added only after the copy succeeds, so its attachment refers to the
                // copy just written.
                items.Add(new ExceptionReportItem()
                {
                    Description = ResourceStrings.rgdserambp(25) + configFilePath,
                    Attachment = targetFile,
                    Attached = false,
                });
            }
            catch (Exception ex)
            {
                Log.Warn($"Failed to attach system information file ({configProvider}, path: {configFilePath})", ex);
            }
        }
        catch (Exception ex)
        {
            Log.Warn("Failed to dump information about ConfigProvider", ex);
        }
    }
}
