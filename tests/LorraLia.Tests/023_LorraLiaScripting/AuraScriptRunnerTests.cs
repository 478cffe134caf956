using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorraLia.Scripting;
using LorraLia.Scripting.Api;
using LorraLia.Scripting.Services;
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
        private static AuraScriptRunner<AuraScriptSandbox> CreateRunner(string sourceCode)
        {
            var container = StartContainer.Create();
            var script = container.Resolve<IAuraScriptFactory>().Create<AuraScriptSandbox>();
            script.SourceCode = SourceText.From(sourceCode);
            return new AuraScriptRunner<AuraScriptSandbox>(script, container) { Context = new EyeContext() };
        }

        [Fact]
        public async Task RunsOfOneAuraShareItsScriptingContext()
        {
            using var runner = CreateRunner("return 1;");

            var first = await runner.GetOrCreateContext();
            await runner.Run<int>();

            Assert.Same(first, await runner.GetOrCreateContext());
            Assert.Same(runner.Context, first.Container.Resolve<IEyeContext>());
        }

        [Fact]
        public async Task FailedRunIsRethrownAndLogged()
        {
            using var runner = CreateRunner("throw new System.InvalidOperationException(\"broken\");");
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
    }
}
