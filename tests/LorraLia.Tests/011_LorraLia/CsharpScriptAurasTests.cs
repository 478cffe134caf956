using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using LorraLia.CsScriptAuras.Actions.CsharpScript;
using LorraLia.CsScriptAuras.Triggers.CsharpScript;
using LorraLia.Scripting.Projects;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using LorraLia.Tests.UI;
using Unity;
using Xunit;

namespace LorraLia.Tests.CsScriptAuras;

public sealed class CsharpScriptAurasTests
{
    private static EyeProjectProperties Project(string source) => new()
    {
        Files = new[] { new EyeProjectFile { Name = "Script.csx", Path = "Script.csx", Content = source } }
    };

    private static T Create<T>(IAuraProperties properties) where T : IAuraObject
    {
        var model = StartContainer.Create().Resolve<IAuraObjectFactory>().CreateModel<T>(properties);
        model.Context = new EyeContext();
        return model;
    }

    private static async Task WaitFor(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(60))
        {
            await Task.Delay(50);
        }
    }

    [Fact]
    public async Task SavedScriptTriggerReturningTrueBecomesActiveAndSavesItsScript()
    {
        using var trigger = Create<IAuraTrigger>(new CsharpScriptTriggerProperties
        {
            ProjectProperties = Project("return true;"),
            EvaluationPeriod = TimeSpan.FromMilliseconds(50),
        });

        await WaitFor(() => trigger.IsActive == true);

        Assert.True(trigger.IsActive);
        var saved = Assert.IsType<CsharpScriptTriggerProperties>(trigger.Properties);
        Assert.Equal("return true;", Assert.Single(saved.ProjectProperties.Files).Content);
    }

    [Fact]
    public async Task SavedScriptActionRunsItsScript()
    {
        var file = Path.GetTempFileName();
        using var action = Create<IAuraAction>(new CsharpScriptActionProperties
        {
            ProjectProperties = Project($"System.IO.File.WriteAllText(@\"{file}\", \"ran\");"),
        });

        await action.ExecuteAsync();

        Assert.Equal("ran", File.ReadAllText(file));
        File.Delete(file);
    }

    [Fact]
    public async Task ScriptWithSyntaxErrorReportsItsLineAndTriggerStaysInactive()
    {
        using var trigger = Create<IAuraTrigger>(new CsharpScriptTriggerPropertiesV2
        {
            ProjectProperties = Project("var x = 1;\nreturn x + ;"),
            EvaluationPeriod = TimeSpan.FromMilliseconds(50),
        });
        var events = new List<AuraEvent>();
        using var subscription = ((IHasAuraScriptProject) trigger).LoggingEvents.Subscribe(events.Add);

        await WaitFor(() => events.Count > 0);

        Assert.Contains("(2,", events[0].Text);
        Assert.NotEqual(true, trigger.IsActive);
    }

    private sealed class EyeContext : IEyeContext
    {
        public IEyeSharedServices EyeSharedServices => null;
        public string Name => "Aura";
        public string FullPath => "Folder/Aura";
        public string Path => "Folder";
    }
}
