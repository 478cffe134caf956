using System.Threading.Tasks;
using CSScriptLib;
using LorraLia.CsScriptAuras.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;
using Xunit;

namespace LorraLia.Tests.CsScriptAuras;

public sealed class LegacyScriptCompilerTests
{
    private static readonly IFluentLog Log = typeof(LegacyScriptCompilerTests).PrepareLogger();

    private static IScriptCompiler CreateCompiler() => new ScriptCompiler(null, new UnityContainer());

    [Fact]
    public async Task OneLineConditionScriptCompilesAndRuns()
    {
        var compiler = CreateCompiler();

        var prepared = await compiler.PrepareFunction<bool>("return 1 + 1 == 2;", null, Log);
        var condition = await compiler.CompileFunction<bool>(prepared, Log);

        Assert.True(await condition.Execute());
    }

    [Fact]
    public async Task BrokenScriptReportsCompilerError()
    {
        var compiler = CreateCompiler();

        var prepared = await compiler.PrepareFunction<bool>("return 1 + ;", null, Log);

        var error = await Assert.ThrowsAsync<CompilerException>(() => compiler.CompileFunction<bool>(prepared, Log));
        Assert.Contains("CS1525", error.Message);
    }
}
