using System;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Repository.Hierarchy;
using LorraLia.Tests.UI;
using TordaLor.Squirrel.Updater;
using Xunit;

namespace LorraLia.Tests.Squirrel;

public class UpdaterEventsTests
{
    [Fact]
    public void TheStartActsOnAnInstallArgumentAndIgnoresAnUnknownOne()
    {
        var appender = new MemoryAppender();
        var repository = (Hierarchy) LogManager.GetRepository(typeof(UpdaterEventsHandler).Assembly);
        BasicConfigurator.Configure(repository, appender);
        try
        {
            using (StartContainer.Create("--squirrel-install", "1.2.3"))
            using (StartContainer.Create("--squirrel-unknown", "4.5.6"))
            {
            }
        }
        finally
        {
            // Unconfigured again, so later tests log nothing (hidden-string log lines throw when they are written).
            repository.Root.RemoveAppender(appender);
            repository.Configured = false;
        }

        var messages = appender.GetEvents()
            .Where(x => x.LoggerName == typeof(UpdaterEventsHandler).FullName)
            .Select(x => x.RenderedMessage)
            .ToArray();
        Assert.Contains("Installed version 1.2.3", messages);
        Assert.DoesNotContain(messages, x => x.Contains("4.5.6"));
    }
}
