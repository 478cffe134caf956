using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorraLia.Repl;
using LorraLia.Scripting;
using LorraLia.Scripting.Api;
using LorraLia.Scripting.Services;
using LorraLia.Scripting.UserSpace;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using Microsoft.CodeAnalysis.Text;
using LorraLia.Tests.UI;
using Unity;
using Xunit;

namespace LorraLia.Tests.Scripting.Services
{
    public class AuraScriptRunnerTests
    {
        private static (AuraScriptRunner<AuraScriptSandbox> Runner, VariablesStore Variables) CreateRunner(string sourceCode)
        {
            var container = StartContainer.Create();
            var variables = new VariablesStore();
            container.RegisterInstance<IVariablesScriptingApi>(variables);
            var script = container.Resolve<IAuraScriptFactory>().Create<AuraScriptSandbox>();
            script.SourceCode = SourceText.From(sourceCode);
            var runner = new AuraScriptRunner<AuraScriptSandbox>(script, container) { Context = new EyeContext() };
            return (runner, variables);
        }

        [Fact]
        public async Task ScriptReadsAVariablePassedInAndWritesItsResultBack()
        {
            var (runner, variables) = CreateRunner("var input = Variables.GetValue<int>(\"input\");\nVariables.AddOrUpdate(\"output\", input * 2);\nreturn input + 1;");
            using var _ = runner;
            variables.AddOrUpdate("input", 21);

            var result = await runner.Run<int>();

            Assert.Equal(22, result);
            Assert.Equal(42, variables.GetValue<int>("output"));
        }

        [Fact]
        public async Task RunsOfOneAuraShareItsScriptingContext()
        {
            var (runner, _) = CreateRunner("return 1;");
            using var __ = runner;

            var first = await runner.GetOrCreateContext();
            await runner.Run<int>();

            Assert.Same(first, await runner.GetOrCreateContext());
            Assert.Same(runner.Context, first.Container.Resolve<IEyeContext>());
        }

        [Fact]
        public async Task FailedRunIsRethrownAndLogged()
        {
            var (runner, _) = CreateRunner("throw new System.InvalidOperationException(\"broken\");");
            using var __ = runner;
            var events = new List<AuraEvent>();
            using var subscription = runner.LoggingEvents.Subscribe(events.Add);

            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => runner.Run<object>());

            Assert.Equal("broken", error.Message);
            Assert.Same(error, Assert.Single(events).Error);
        }

        private sealed class EyeContext : IEyeContext
        {
            public IEyeSharedServices EyeSharedServices => null;
            public string Name => "Aura";
            public string FullPath => "Folder/Aura";
            public string Path => "Folder";
        }

        /// <summary>
        /// Variables of the test, kept by name; only reading and writing a value is needed.
        /// </summary>
        private sealed class VariablesStore : IVariablesScriptingApi
        {
            private readonly Dictionary<string, object> values = new();

            public string Name => "Variables";
            public T GetValue<T>(string variableName) => values.TryGetValue(variableName, out var value) ? (T) value : default;
            public void AddOrUpdate<T>(string variableName, T value) => values[variableName] = value;
            public int Count => throw new NotSupportedException();
            public object this[string key] { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public bool Contains(string variableName) => throw new NotSupportedException();
            public void AddOrUpdate<T>(string variableName, T value, Func<T, T> updater) => throw new NotSupportedException();
            public bool TryGetValue<T>(string variableName, out T result) => throw new NotSupportedException();
            public T GetValue<T>(string variableName, T defaultValue) => throw new NotSupportedException();
            public ScriptVariable<T> Get<T>(string variableName) => throw new NotSupportedException();
            public ScriptVariable<T> Get<T>(string itemPath, string variableName) => throw new NotSupportedException();
            public ScriptVariable<T> Get<T>(IHasVariables source, string variableName) => throw new NotSupportedException();
            public IEnumerator<AuraVariable> GetEnumerator() => throw new NotSupportedException();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
            public void Dispose()
            {
            }
        }
    }
}
