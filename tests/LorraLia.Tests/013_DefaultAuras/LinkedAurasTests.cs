using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using LorraLia.BehaviorTree;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.DefaultAuras.Actions.ExecuteAura;
using LorraLia.DefaultAuras.Actions.LoadAura;
using LorraLia.DefaultAuras.Triggers.AuraIsActive;
using LorraLia.DefaultAuras.Triggers.Default;
using LorraLia.Shared;
using LorraLia.Shared.Items;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Tests.BehaviorTreeEditor;
using LorraLia.Tests.UI;
using LorraLia.UI.AuraTree.Services;
using LorraLia.UI.Core.Models;
using TordaLor.Modularity;
using Unity;
using Xunit;

namespace LorraLia.Tests.DefaultAuras;

/// <summary>
/// Items that reach other items through their linked auras (saved ids), read from the data folder at the start.
/// </summary>
public class LinkedAurasTests : IDisposable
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
    public async Task AnExecuteAuraRunsOnlyItsLinkedAuraWhoseLoadAuraUnloadsOnlyItsLinkedOne()
    {
        Save(Aura("Runner", true, new ExecuteAuraActionProperties { EvaluatorProperties = Link("Linked") }),
            Aura("Linked", false, new LoadAuraActionProperties { ActionType = LoadAuraActionType.Unload, EvaluatorProperties = Link("Target") }),
            Aura("Other", false, new LoadAuraActionProperties { ActionType = LoadAuraActionType.Unload, EvaluatorProperties = Link("OtherTarget") }),
            Aura("Target", false), Aura("OtherTarget", false));
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        container.RegisterInstance<IScheduler>(WellKnownSchedulers.UIIdle, Scheduler.Default); // by 049's WpfCommonRegistrations on Windows, before the start
        container.Resolve<EyeSharedServices>().Load(); // read again: Load Aura needs that scheduler
        var services = container.Resolve<IEyeSharedServices>();

        await WaitFor(() => services.AurasById.Lookup("Target").Value.IsLoaded == false);
        await Task.Delay(300);

        Assert.Equal(new[] { "Linked", "Other", "OtherTarget", "Runner" }, services.Auras.Items.Where(x => x.IsLoaded).Select(x => x.Id).OrderBy(x => x));
    }

    [Fact]
    public async Task AnAuraIsActiveTriggerAndNodeFollowTheirLinkedAura()
    {
        var watcher = Aura("Watcher", false);
        watcher.TriggerProperties = new[] { new PoeConfigMetadata<IAuraProperties>(new AuraIsActiveTriggerProperties { EvaluatorProperties = Link("Source") }) };
        var rootProperties = BehaviorTreeStartTests.Node(new BehaviorTreeRootProperties { MainTreeId = "Main", TickPeriod = new TimePeriodProperties { Min = TimeSpan.FromMilliseconds(20), Max = TimeSpan.FromMilliseconds(20) } },
            BehaviorTreeStartTests.Node(new BehaviorTreeNodeProperties(), BehaviorTreeStartTests.Node(new AuraIsActiveNodeProperties { EvaluatorProperties = Link("Source") })) with { Id = "Main" });
        Save(Aura("Source", false), watcher, new AuraBehaviorTreeProperties { Id = "Tree", Name = "Tree", Path = string.Empty, IsLoaded = true, TreeRoot = (BehaviorTreeRootProperties) rootProperties });
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        var services = container.Resolve<IEyeSharedServices>();
        var root = (IBehaviorTreeRootNode) services.BehaviorTrees.Items.Single().BehaviorTreeRoot;

        await WaitFor(() => services.AurasById.Lookup("Watcher").Value.IsActive == false && root.Status == NodeStatus.Failure);

        ((IDefaultTrigger) services.ModelsById.Lookup("Source-T").Value).TriggerValue = true;
        await WaitFor(() => services.AurasById.Lookup("Watcher").Value.IsActive == true && root.Status == NodeStatus.Success);
    }

    private static AuraEvaluatorProperties Link(string id) => new() { Conditions = new[] { new AuraStateDescriptor { AuraId = id } } };

    private static OverlayAuraProperties Aura(string id, bool isActive, params IAuraProperties[] onEnter) => new()
    {
        Id = id, Name = id, Path = string.Empty, IsLoaded = true,
        TriggerProperties = new[] { new PoeConfigMetadata<IAuraProperties>(new DefaultTriggerProperties { Id = $"{id}-T", TriggerValue = isActive }) },
        OnEnterActionProperties = onEnter.Select(x => new PoeConfigMetadata<IAuraProperties>(x)).ToArray()
    };

    /// <summary>
    /// Saves the items through the file accessor of a first start, as the program saves them.
    /// </summary>
    private void Save(params EyeItemProperties[] items)
    {
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        var accessor = container.Resolve<IEyePropertiesFileAccessorV1<EyeItemProperties>>();
        var folder = container.Resolve<EyeSharedServices>().AurasFolder;
        foreach (var item in items)
        {
            accessor.Save(folder, false, item).GetAwaiter().GetResult();
        }
    }

    private static async Task WaitFor(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(10))
        {
            await Task.Delay(20);
        }

        Assert.True(condition());
    }
}
