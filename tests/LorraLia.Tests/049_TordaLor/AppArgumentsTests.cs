using System;
using System.IO;
using TordaLor.Modularity;
using Xunit;

namespace LorraLia.Tests.TordaLorWpf;

public class AppArgumentsTests
{
    [Fact]
    public void ParseReadsTheCoreOptionsAndLeavesTheProgramsOwnOnesAlone()
    {
        var dataDirectory = Path.Combine(Path.GetTempPath(), "tordalor-args");
        var arguments = new AppArguments();

        arguments.Parse("Sample", new[] { "--ui", "splash", "--debugMode", "--appDataDirectory", dataDirectory, "input.txt" });

        Assert.True(arguments.IsDebugMode);
        Assert.Equal(Path.GetFullPath(dataDirectory), arguments.AppDataDirectory);
        Assert.Equal("Sample", arguments.AppName);
        Assert.Contains("[DEBUG]", arguments.AppTitle);
    }

    [Theory]
    [InlineData(false, "Sample")]
    [InlineData(true, "Sample-debug")]
    public void WithoutADataDirectoryTheAppNameFolderUnderApplicationDataIsUsed(bool debugMode, string expectedFolder)
    {
        var arguments = new AppArguments();

        arguments.Parse("Sample", debugMode ? new[] { "--debugMode" } : Array.Empty<string>());

        var expected = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), expectedFolder);
        Assert.Equal(expected, arguments.AppDataDirectory);
    }
}
