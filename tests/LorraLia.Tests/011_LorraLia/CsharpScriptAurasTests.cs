using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LorraLia.CsScriptAuras.Actions.CsharpScript;
using LorraLia.CsScriptAuras.Overlays.CsharpOverlay;
using LorraLia.CsScriptAuras.Triggers.CsharpScript;
using LorraLia.DefaultAuras.Triggers.Default;
using LorraLia.Scripting.Projects;
using LorraLia.Shared;
using LorraLia.Shared.Items;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using TordaLor.Modularity;
using LorraLia.Tests.UI;
using LorraLia.UI.Core.Models;
using Unity;
using Xunit;

namespace LorraLia.Tests.CsScriptAuras;

/// <summary>
/// C# script triggers and actions of auras of the tree the start reads from its data folder.
/// </summary>
public sealed class CsharpScriptAurasTests : IDisposable
{
    private readonly string dataDirectory = Path.Combine(Path.GetTempPath(), "LorraLiaTests", Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(dataDirectory))
        {
            Directory.Delete(dataDirectory, true);
        }
    }

    [Fact]
    public async Task ScriptTriggerOfASavedAuraRunsItsSavedScriptAfterTheStart()
    {
        using (var container = Start())
        {
            var aura = await container.Resolve<IEyeSharedServices>().CreateAura();
            var trigger = Create<ICsharpScriptTrigger>(container, aura, new CsharpScriptTriggerProperties { ProjectProperties = Project("return true;") });
            aura.Model.Triggers.Add(trigger);
            trigger.EvaluationPeriod = TimeSpan.FromMilliseconds(50);
            await WaitFor(() => Directory.GetFiles(dataDirectory, "*.json", SearchOption.AllDirectories).Any(x => File.ReadAllText(x).Contains("return true;")));
        }

        using (var container = Start())
        {
            var aura = Assert.Single(container.Resolve<IEyeSharedServices>().Auras.Items);
            Assert.IsAssignableFrom<ICsharpScriptTrigger>(Assert.Single(aura.Model.Triggers.Items));
            await WaitFor(() => aura.IsActive == true);

            Assert.True(aura.IsActive);
        }
    }

    [Fact]
    public async Task SavedScriptActionRunsItsScript()
    {
        using var container = Start();
        var file = Path.Combine(Directory.CreateDirectory(dataDirectory).FullName, "ran.txt");
        using var action = Create<IAuraAction>(container, await CreateAura(container, "Scripted"), new CsharpScriptActionProperties
        {
            ProjectProperties = Project($"System.IO.File.WriteAllText(@\"{file}\", \"ran\");"),
        });

        await action.ExecuteAsync();

        Assert.Equal("ran", File.ReadAllText(file));
    }

    [Fact]
    public async Task ScriptOverlayRunsItsScriptEachTimeItsAuraTurnsActive()
    {
        using var container = Start();
        var file = Path.Combine(Directory.CreateDirectory(dataDirectory).FullName, "overlay.txt");
        var aura = await CreateAura(container, "Scripted");
        aura.Properties = (OverlayAuraProperties) aura.Properties with
        {
            TriggerProperties = new[] { new PoeConfigMetadata<IAuraProperties>(new DefaultTriggerProperties { TriggerValue = false }) },
            CoresProperties = new[] { new PoeConfigMetadata<IAuraProperties>(new CsharpAuraOverlayProperties { ProjectProperties = Project($"System.IO.File.AppendAllText(@\"{file}\", \"shown\\n\");") }) },
        };
        var trigger = (IDefaultTrigger) aura.Model.Triggers.Items.Single();

        await WaitFor(() => aura.IsActive == false);
        trigger.TriggerValue = true;
        await WaitFor(() => File.Exists(file));
        trigger.TriggerValue = false;
        await WaitFor(() => aura.IsActive == false);
        trigger.TriggerValue = true;

        await WaitFor(() => File.ReadAllLines(file).Length == 2);
        Assert.Equal(new[] { "shown", "shown" }, File.ReadAllLines(file));
    }

    /// <summary>
    /// What the start's container builds while a script runs (here a C# action, while a C# trigger's script runs)
    /// is not disposed when the run ends.
    /// </summary>
    [Fact]
    public async Task ScriptActionBuiltWhileAnotherScriptRunsStillRuns()
    {
        using var container = Start();
        var started = Path.Combine(Directory.CreateDirectory(dataDirectory).FullName, "started.txt");
        var gate = Path.Combine(dataDirectory, "gate.txt");
        var file = Path.Combine(dataDirectory, "ran.txt");
        var aura = await CreateAura(container, "Scripted");
        using var trigger = Create<IAuraTrigger>(container, aura, new CsharpScriptTriggerProperties
        {
            ProjectProperties = Project($"System.IO.File.WriteAllText(@\"{started}\", \"\");\nwhile (!System.IO.File.Exists(@\"{gate}\")) await System.Threading.Tasks.Task.Delay(20);\nreturn true;"),
        });
        await WaitFor(() => File.Exists(started));

        using var action = Create<IAuraAction>(container, aura, new CsharpScriptActionProperties { ProjectProperties = Project($"System.IO.File.WriteAllText(@\"{file}\", \"ran\");") });
        File.WriteAllText(gate, string.Empty);
        await WaitFor(() => trigger.IsActive == true);
        await action.ExecuteAsync();

        Assert.Equal("ran", File.ReadAllText(file));
    }

    [Fact]
    public async Task ScriptPlaysANotificationThroughThePlaySoundApi()
    {
        using var container = Start();
        var file = Path.Combine(Directory.CreateDirectory(dataDirectory).FullName, "sound.txt");
        using var action = Create<IAuraAction>(container, await CreateAura(container, "Scripted"), new CsharpScriptActionProperties
        {
            ProjectProperties = Project($"#r \"assemblyName: LorraLia.DefaultAuras.Actions\"\n#r \"assemblyName: TordaLor.Native\"\ntry {{ await GetService<LorraLia.DefaultAuras.Scripting.IPlaySoundScriptingApi>().PlaySound(new TordaLor.Audio.Services.AudioNotificationType(\"no-such-sound\")); }}\ncatch (System.Collections.Generic.KeyNotFoundException e) {{ System.IO.File.WriteAllText(@\"{file}\", e.Message); }}"),
        });

        await action.ExecuteAsync();

        Assert.Equal("Notification no-such-sound is not found", File.ReadAllText(file));
    }

    [Fact]
    public async Task ScriptReadsAnotherAuraAndAVariableThroughTheScriptingApis()
    {
        using var container = Start();
        var other = await CreateAura(container, "Other");
        ((IHasVariables) other)["answer"] = 42;
        var aura = await CreateAura(container, "Scripted");
        using var trigger = Create<IAuraTrigger>(container, aura, new CsharpScriptTriggerProperties
        {
            ProjectProperties = Project("var other = AuraTree.GetAuraByPath(\"Other\");\nVariables.AddOrUpdate(\"seen\", other.FullPath);\nreturn Variables.Get<int>(\"Other\", \"answer\").Value == 42;"),
            EvaluationPeriod = TimeSpan.FromMilliseconds(50),
        });

        await WaitFor(() => trigger.IsActive == true);

        Assert.True(trigger.IsActive);
        Assert.Equal("Other", ((IHasVariables) aura)["seen"]);
    }

    [Fact]
    public async Task ScriptWithSyntaxErrorReportsItsLineAndTriggerStaysInactive()
    {
        using var container = Start();
        using var trigger = Create<IAuraTrigger>(container, await CreateAura(container, "Scripted"), new CsharpScriptTriggerPropertiesV2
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

    private UnityContainer Start() => StartContainer.Create("--appDataDirectory", dataDirectory);

    private static EyeProjectProperties Project(string source) => new()
    {
        Files = new[] { new EyeProjectFile { Name = "Script.csx", Path = "Script.csx", Content = source } }
    };

    private static async Task<IAura> CreateAura(IUnityContainer container, string name)
    {
        var aura = (EyeAura) await container.Resolve<IEyeSharedServices>().CreateAura();
        aura.Name = name;
        return aura;
    }

    private static T Create<T>(IUnityContainer container, IAura aura, IAuraProperties properties) where T : IAuraObject
    {
        var model = container.Resolve<IAuraObjectFactory>().CreateModel<T>(properties);
        model.Context = aura;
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
}
