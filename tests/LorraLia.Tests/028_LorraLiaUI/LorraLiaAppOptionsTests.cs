using System;
using CommandLine;
using LorraLia.Shared.Modularity;
using LorraLia.UI.Core;
using Xunit;

namespace LorraLia.Tests.UI
{
    public class LorraLiaAppOptionsTests
    {
        // The settings the program parses its command line with (TordaLor.Modularity.AppArguments):
        // unknown arguments are left to other options classes.
        private static LorraLiaAppOptions Parse(params string[] args)
        {
            using var parser = new Parser(settings =>
            {
                settings.IgnoreUnknownArguments = true;
                settings.CaseSensitive = false;
                settings.AutoHelp = false;
                settings.AutoVersion = false;
            });
            return parser.ParseArguments<LorraLiaAppOptions>(args) switch
            {
                Parsed<LorraLiaAppOptions> parsed => parsed.Value,
                var other => throw new ArgumentException($"Not parsed: {other.Tag}")
            };
        }

        [Fact]
        public void SampleCommandLineWithUnknownOptionIsParsed()
        {
            var options = Parse("--ui", "Headless", "--no-activate", "--ttl", "1500ms", "--not-an-option", "--debugMode", "profile.json");

            Assert.Equal(LorraLiaWindowMode.Headless, options.WindowMode);
            Assert.True(options.NoActivate);
            Assert.Equal(TimeSpan.FromMilliseconds(1500), options.TimeToLive);
            Assert.True(options.IsDebugMode);
            Assert.Equal("profile.json", options.InputFile);
            Assert.Equal(LorraLiaReadinessMode.ApplicationAndScript, options.ReadinessMode);
            Assert.False(options.IsReadOnly);
        }

        [Fact]
        public void InvalidTimeToLiveIsReportedWhenRead()
        {
            var options = Parse("--ttl", "soon");

            Assert.Throws<ArgumentException>(() => options.TimeToLive);
        }
    }
}
