using System;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.Scripting.Api;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using TordaLor.Scaffolding;
using Xunit;

namespace LorraLia.Tests.Scripting
{
    public class ScriptSandboxTests
    {
        private static Task<ScriptState<object>> RunInSandbox(string code, ScriptSandbox sandbox)
        {
            var options = ScriptOptions.Default
                .AddReferences(typeof(ScriptSandbox).Assembly, typeof(DisposableReactiveObject).Assembly, typeof(System.Reactive.Unit).Assembly)
                .AddImports("System");
            return CSharpScript.RunAsync(code, options, sandbox, typeof(IScriptSandbox));
        }

        [Fact]
        public async Task ScriptReadsTheArgumentPassedInAndWritesItsResultBack()
        {
            using var sandbox = new ScriptSandbox { args = new[] { "21" } };

            await RunInSandbox("Sleep(1); args = new[] { (int.Parse(args[0]) * 2).ToString() };", sandbox);

            Assert.Equal(new[] { "42" }, sandbox.args);
        }

        [Fact]
        public async Task SleepInsideScriptStopsWhenTheRunIsCancelled()
        {
            using var cancellation = new CancellationTokenSource();
            cancellation.Cancel();
            using var sandbox = new ScriptSandbox { cancellationToken = cancellation.Token };

            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => RunInSandbox("Sleep(TimeSpan.FromMinutes(1));", sandbox));
        }

        [Fact]
        public void ScriptVariableOfAValueTypeHasNoValueUntilItIsSet()
        {
            using var blackboard = new BehaviorTreeBlackboard();
            var variable = blackboard.Get<int>("count");

            Assert.False(variable.HasValue);
            variable.Set(0);
            Assert.True(variable.HasValue);
        }
    }
}
