using System;
using System.Diagnostics;
using System.Threading.Tasks;
using CSScriptLib;
using LorraLia.CsScriptAuras.Actions.ExecuteScript;
using LorraLia.CsScriptAuras.Scripting;
using LorraLia.CsScriptAuras.Services;
using LorraLia.CsScriptAuras.Triggers.ExecuteScript;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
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

    [Fact]
    public async Task AScriptWithAUsingDeclarationCompiles()
    {
        var compiler = StartContainer.Create().Resolve<IScriptCompiler>();

        var prepared = await compiler.PrepareFunction<bool>("using System.Text;\nusing var stream = new System.IO.MemoryStream();\nreturn stream.Length == 0;", null, Log);

        Assert.NotNull(await compiler.CompileFunction<bool>(prepared, Log));
    }

    [Fact]
    public async Task LegacyScriptActionRunsWithTheContextSetAfterItsCreation()
    {
        using var container = StartContainer.Create();
        var compiler = new ContextlessCompileFinishesLast(container.Resolve<IScriptCompiler>());
        container.RegisterInstance<IScriptCompiler>(compiler);
        using var action = container.Resolve<IAuraObjectFactory>().CreateModel<IAuraAction>(new ExecuteScriptActionProperties { SourceCode = "AuraContext.ToString();" });
        action.Context = await container.Resolve<IEyeSharedServices>().CreateAura();

        var watch = Stopwatch.StartNew();
        while (compiler.Contextless.Count == 0 || !Task.WhenAll(compiler.Contextless).IsCompleted || ((ExecuteScriptAction) action).ScriptExecutor == null)
        {
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60));
            await Task.Delay(50);
        }

        await Task.Delay(200); // the compile that finished last has set its executor
        await action.ExecuteAsync();
    }

    /// <summary>
    /// The compile started before the action got its context finishes after the one with the context.
    /// </summary>
    private sealed class ContextlessCompileFinishesLast(IScriptCompiler compiler) : IScriptCompiler
    {
        private readonly TaskCompletionSource withContext = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public System.Collections.Concurrent.ConcurrentBag<Task> Contextless { get; } = new();

        public Task<ScriptCompilationResult> PrepareScript(string userCode, IEyeContext auraContext, IFluentLog log) => compiler.PrepareScript(userCode, auraContext, log);

        public Task<ScriptCompilationResult> PrepareFunction<TResult>(string userCode, IEyeContext auraContext, IFluentLog log) => compiler.PrepareFunction<TResult>(userCode, auraContext, log);

        public Task<ScriptCompilationResult> PrepareFunction<T, TResult>(string userCode, IEyeContext auraContext, IFluentLog log) => compiler.PrepareFunction<T, TResult>(userCode, auraContext, log);

        public Task<ScriptRunner> CompileScript(ScriptCompilationResult scriptCode, IFluentLog log)
        {
            if (scriptCode.AuraContext != null)
            {
                return compiler.CompileScript(scriptCode, log).ContinueWith(x => { withContext.TrySetResult(); return x; }).Unwrap();
            }

            var task = withContext.Task.ContinueWith(_ => compiler.CompileScript(scriptCode, log)).Unwrap();
            Contextless.Add(task);
            return task;
        }

        public Task<IScriptFunction<TResult>> CompileFunction<TResult>(ScriptCompilationResult scriptCode, IFluentLog log) => compiler.CompileFunction<TResult>(scriptCode, log);

        public Task<IScriptFunction<T1, TResult>> CompileFunction<T1, TResult>(ScriptCompilationResult scriptCode, IFluentLog log) => compiler.CompileFunction<T1, TResult>(scriptCode, log);
    }

    private sealed class EyeContext : IEyeContext
    {
        public IEyeSharedServices EyeSharedServices => null;
        public string Name => "Aura";
        public string FullPath => "Folder/Aura";
        public string Path => "Folder";
    }
}
