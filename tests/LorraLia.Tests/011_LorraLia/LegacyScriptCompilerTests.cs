using System;
using System.Diagnostics;
using System.Threading.Tasks;
using CSScriptLib;
using LorraLia.CsScriptAuras.Services;
using LorraLia.CsScriptAuras.Triggers.ExecuteScript;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using LorraLia.Tests.UI;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;
using Xunit;

namespace LorraLia.Tests.CsScriptAuras;

public sealed class LegacyScriptCompilerTests
{
    private static readonly IFluentLog Log = typeof(LegacyScriptCompilerTests).PrepareLogger();

    [Fact]
    public async Task SavedLegacyScriptTriggerCompilesAndRuns()
    {
        using var trigger = StartContainer.Create().Resolve<IAuraObjectFactory>().CreateModel<IAuraTrigger>(new ExecuteScriptTriggerProperties
        {
            SourceCode = "return 1 + 1 == 2;",
            EvaluationPeriod = TimeSpan.FromMilliseconds(50),
        });
        trigger.Context = new EyeContext();

        var watch = Stopwatch.StartNew();
        while (trigger.IsActive != true && watch.Elapsed < TimeSpan.FromSeconds(60))
        {
            await Task.Delay(50);
        }

        Assert.True(trigger.IsActive);
    }

    [Fact]
    public async Task BrokenScriptReportsCompilerError()
    {
        var compiler = StartContainer.Create().Resolve<IScriptCompiler>();

        var prepared = await compiler.PrepareFunction<bool>("return 1 + ;", null, Log);

        var error = await Assert.ThrowsAsync<CompilerException>(() => compiler.CompileFunction<bool>(prepared, Log));
        Assert.Contains("CS1525", error.Message);
    }

    private sealed class EyeContext : IEyeContext
    {
        public IEyeSharedServices EyeSharedServices => null;
        public string Name => "Aura";
        public string FullPath => "Folder/Aura";
        public string Path => "Folder";
    }
}
