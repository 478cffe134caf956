using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using LorraLia.CsScriptAuras.Triggers.CsharpScript;
using LorraLia.Repl;
using LorraLia.Repl.Scaffolding;
using LorraLia.Scripting.Api;
using LorraLia.Scripting.Services;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using Microsoft.CodeAnalysis.Text;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Prism;
using Unity;
using Xunit;

namespace LorraLia.Tests.CsScriptAuras
{
    public class CsharpScriptTriggerTests
    {
        [Fact]
        public async Task TriggerWhoseScriptReturnsTrueBecomesActive()
        {
            var container = new UnityContainer().AddExtension(new CommonRegistrations());
            new ServiceCollection().AddRepl(container);
            container.RegisterInstance<IVariablesScriptingApi>(null);
            container.RegisterInstance<IAuraTreeScriptingApi>(null);
            var scriptFactory = new ScriptFactory(container, container.Resolve<IFactory<IAuraScript, AuraScriptArgs>>());
            using var trigger = new CsharpScriptTrigger(scriptFactory, container, DispatchProxy.Create<IAuraListStateEvaluator, NoLinks>())
            {
                Context = new EyeContext(),
                EvaluationPeriod = TimeSpan.FromMilliseconds(50),
            };
            trigger.Script.SourceCode = SourceText.From("return true;");

            var watch = Stopwatch.StartNew();
            while (trigger.IsActive != true && watch.Elapsed < TimeSpan.FromSeconds(60))
            {
                await Task.Delay(50);
            }

            Assert.True(trigger.IsActive);
        }

        private sealed class ScriptFactory : AuraScriptFactoryBase
        {
            public ScriptFactory(IUnityContainer container, IFactory<IAuraScript, AuraScriptArgs> scriptFactory) : base(container, scriptFactory)
            {
            }
        }

        private sealed class EyeContext : IEyeContext
        {
            public IEyeSharedServices EyeSharedServices => null;
            public string Name => "Aura";
            public string FullPath => "Folder/Aura";
            public string Path => "Folder";
        }

        /// <summary>
        /// Linked auras of the trigger: none; every member does nothing.
        /// </summary>
        public class NoLinks : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args) => null;
        }
    }
}
