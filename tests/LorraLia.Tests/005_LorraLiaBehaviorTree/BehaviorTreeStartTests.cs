using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LorraLia.BehaviorTree;
using LorraLia.BehaviorTree.Nodes;
using WaitNodeProperties = LorraLia.BehaviorTree.Nodes.Actions.WaitNodeProperties;
using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Nodes.Decorators;
using LorraLia.DefaultAuras.Triggers.Default;
using LorraLia.Shared;
using LorraLia.Shared.Items;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Tests.UI;
using LorraLia.UI.AuraTree.Services;
using LorraLia.UI.MainWindow;
using LorraLia.UI.MainWindow.ViewModels;
using LorraLia.UI.Core.Models;
using LorraLia.Zenvato.Nodes;
using TordaLor.Modularity;
using Unity;
using Xunit;

namespace LorraLia.Tests.BehaviorTreeEditor;

/// <summary>
/// Behavior trees of the aura tree: saved through their model, read again at the next start, and ticked by their
/// root every TickPeriod; the editor shows them and saves what is added through it.
/// </summary>
public class BehaviorTreeStartTests : IDisposable
{
    private readonly string dataDirectory = Path.Combine(Path.GetTempPath(), "LorraLiaTests", Guid.NewGuid().ToString("N"));
    private readonly string treeId = $"BT{Guid.NewGuid():N}";
    private string savedFile;

    public void Dispose()
    {
        if (savedFile != null)
        {
            File.Delete(savedFile);
        }

        if (Directory.Exists(dataDirectory))
        {
            Directory.Delete(dataDirectory, true);
        }
    }

    [Theory]
    [InlineData("sequence", NodeStatus.Failure)]
    [InlineData("fallback", NodeStatus.Success)]
    [InlineData("inverter", NodeStatus.Failure)]
    [InlineData("wait", NodeStatus.Success)]
    public async Task ASavedTreeIsReloadedWithItsNodesAndTicksToTheStatusOfItsRules(string kind, NodeStatus expected)
    {
        var node = kind switch
        {
            "sequence" => Node(new SequenceNodeProperties(), Fixed(NodeStatus.Success), Fixed(NodeStatus.Failure), Fixed(NodeStatus.Success)),
            "fallback" => Node(new SelectorNodeProperties(), Fixed(NodeStatus.Failure), Fixed(NodeStatus.Success)),
            "inverter" => Node(new InverterNodeProperties(), Fixed(NodeStatus.Success)),
            _ => Node(new WaitNodeProperties { Timeout = new TimePeriodProperties { Min = TimeSpan.FromMilliseconds(100), Max = TimeSpan.FromMilliseconds(100) } })
        };
        SaveTree(node);

        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        var tree = Assert.Single(container.Resolve<IEyeSharedServices>().BehaviorTrees.Items, x => x.Id == treeId);
        var root = Assert.IsAssignableFrom<IBehaviorTreeRootNode>(tree.BehaviorTreeRoot);

        Assert.Equal("Main", root.MainTreeId);
        Assert.Equal(node.GetType(), ((IAuraObject) Assert.Single(root.MainTree.ChildrenAsList.Items)).Properties.GetType());
        var watch = Stopwatch.StartNew();
        while (root.Status != expected && watch.Elapsed < TimeSpan.FromSeconds(10))
        {
            await Task.Delay(10);
        }

        Assert.Equal(expected, root.Status);
    }

    [Fact]
    public async Task TheEditorShowsALoadedTreeAndANodeAddedThroughItIsSaved()
    {
        SaveTree(Fixed(NodeStatus.Success));
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        var tree = Assert.Single(container.Resolve<IEyeSharedServices>().BehaviorTrees.Items, x => x.Id == treeId);

        using var mainWindow = container.Resolve<MainWindowViewModel>();
        mainWindow.AuraTree.SelectedItem = mainWindow.AuraTree.FindNode(tree);
        var html = await BlazorScreen.RenderAsync<MainWindowItemEditor>(container, new Dictionary<string, object> { { "DataContext", mainWindow } });
        Assert.Contains(nameof(FixedStatusNode), html);

        using var editor = container.Resolve<IReactiveBehaviorTreeEditor>();
        editor.Root = (IBehaviorTreeRootNode) tree.BehaviorTreeRoot;
        await editor.AddNewNodeCommand.ExecuteAsync(editor.KnownNodes.Items.Single(x => x.Name == "Sequence"));
        html = await BlazorScreen.RenderAsync<ReactiveBehaviorTreeEditor>(container, new Dictionary<string, object> { { "DataContext", editor } });

        Assert.Contains(nameof(SequenceNode), html);
        var watch = Stopwatch.StartNew();
        while (!File.ReadAllText(savedFile).Contains(nameof(SequenceNodeProperties)) && watch.Elapsed < TimeSpan.FromSeconds(10))
        {
            await Task.Delay(50);
        }

        Assert.Contains(nameof(SequenceNodeProperties), File.ReadAllText(savedFile));
    }

    [Fact]
    public async Task ANodeSelectedInTheEditorShowsItsEditorAndAValueChangedThereIsSaved()
    {
        SaveTree(Node(new WaitNodeProperties { Timeout = new TimePeriodProperties { Min = TimeSpan.FromSeconds(1), Max = TimeSpan.FromSeconds(1) } }));
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        var tree = Assert.Single(container.Resolve<IEyeSharedServices>().BehaviorTrees.Items, x => x.Id == treeId);
        using var editor = container.Resolve<IReactiveBehaviorTreeEditor>();
        editor.Root = (IBehaviorTreeRootNode) tree.BehaviorTreeRoot;

        await editor.SelectNodes(new[] { editor.Root.MainTree.ChildrenAsList.Items.Single() });
        var html = await EditorScreen.ChangeAsync(container, editor, "Wait max (ms)", "2500");

        Assert.Contains("Wait min (ms)", html);
        await WaitFor(() => File.ReadAllText(savedFile).Contains("00:00:02.5"));
    }

    [Fact]
    public async Task AnAuraLinkedInTheRootSettingsIsSavedAsTheTreesEnablingCondition()
    {
        SaveTree(Fixed(NodeStatus.Success));
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        using var editor = container.Resolve<IReactiveBehaviorTreeEditor>();
        editor.Root = (IBehaviorTreeRootNode) Assert.Single(container.Resolve<IEyeSharedServices>().BehaviorTrees.Items, x => x.Id == treeId).BehaviorTreeRoot;

        await editor.SelectNodes(new IBTNode[] { editor.Root });
        var html = await EditorScreen.ChangeAsync(container, editor, "LinkItemId", "condition-aura");

        Assert.Contains("Tick period min (ms)", html);
        await WaitFor(() => File.ReadAllText(savedFile).Contains("condition-aura"));
    }

    [Fact]
    public async Task ATreeTicksOnlyWhileItsEnablingConditionIsActive()
    {
        var aura = new OverlayAuraProperties
        {
            Id = $"A{Guid.NewGuid():N}", Name = "Condition", Path = string.Empty, IsLoaded = true,
            TriggerProperties = new[] { new PoeConfigMetadata<IAuraProperties>(new DefaultTriggerProperties { Id = $"T{Guid.NewGuid():N}", TriggerValue = false }) }
        };
        SaveTree(Fixed(NodeStatus.Success), new AuraEvaluatorProperties { Conditions = new[] { new AuraStateDescriptor { AuraId = aura.Id } } }, aura);
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        var services = container.Resolve<IEyeSharedServices>();
        var root = (IBehaviorTreeRootNode) Assert.Single(services.BehaviorTrees.Items, x => x.Id == treeId).BehaviorTreeRoot;

        await Task.Delay(300);
        Assert.Null(root.MainTree.Status);

        ((IDefaultTrigger) services.ModelsById.Lookup(aura.TriggerProperties[0].Value.Id).Value).TriggerValue = true;
        await WaitFor(() => root.Status == NodeStatus.Success);
    }

    [Theory]
    [InlineData("condition")]
    [InlineData("action")]
    public async Task AScriptNodeRunsItsSavedScript(string kind)
    {
        SaveTree(kind == "condition"
            ? Node(new ExecuteScriptNodeProperties { ProjectProperties = Project("return true;") })
            : Node(new LorraLia.BehaviorTree.Nodes.Actions.ExecuteScriptNodeProperties { ProjectProperties = Project("return true;") }));
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        var root = (IBehaviorTreeRootNode) Assert.Single(container.Resolve<IEyeSharedServices>().BehaviorTrees.Items, x => x.Id == treeId).BehaviorTreeRoot;

        await WaitFor(() => root.Status == NodeStatus.Success);
    }

    [Fact]
    public async Task BlackboardNodesStoreTheirSavedValuesWhichCheckBlackboardReads()
    {
        SaveTree(Node(new SequenceNodeProperties(),
            Node(new LorraLia.BehaviorTree.Nodes.Actions.SetBlackboardNodeProperties { VariableName = "answer", ProjectProperties = Project("return 42;") }),
            Node(new LorraLia.BehaviorTree.Nodes.Actions.SetVariableNodeProperties { VariableName = "seven", VariableType = LorraLia.BehaviorTree.BTScriptVariableType.Integer, VariableValueAsString = "7" }),
            Node(new CheckBlackboardNodeProperties { ProjectProperties = Project("return Blackboard.GetValue<int>(\"answer\") == 42;") })));
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        var root = (IBehaviorTreeRootNode) Assert.Single(container.Resolve<IEyeSharedServices>().BehaviorTrees.Items, x => x.Id == treeId).BehaviorTreeRoot;

        var check = root.MainTree.ChildrenAsList.Items.Single().ChildrenAsList.Items.OfType<CheckBlackboardNode>().Single();

        await WaitFor(() => check.Status == NodeStatus.Success);
        Assert.Equal(42, root.Blackboard["answer"]);
        Assert.Equal(7, root.Blackboard["seven"]);
    }

    [Fact]
    public async Task CheckVariableReadsAVariableOfItsTreeThroughTheScriptingApi()
    {
        SaveTree(Node(new CheckVariableNodeProperties { ProjectProperties = Project("return Variables.GetValue<int>(\"limit\") == 3;") }));
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        var tree = Assert.Single(container.Resolve<IEyeSharedServices>().BehaviorTrees.Items, x => x.Id == treeId);
        ((IHasVariables) tree)["limit"] = 3;

        await WaitFor(() => ((IBehaviorTreeRootNode) tree.BehaviorTreeRoot).Status == NodeStatus.Success);
    }

    [Fact]
    public async Task AScriptEditedInTheNodeEditorIsSaved()
    {
        SaveTree(Node(new ExecuteScriptNodeProperties { ProjectProperties = Project("return true;") }));
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        var written = File.GetLastWriteTimeUtc(savedFile);
        using var editor = container.Resolve<IReactiveBehaviorTreeEditor>();
        editor.Root = (IBehaviorTreeRootNode) Assert.Single(container.Resolve<IEyeSharedServices>().BehaviorTrees.Items, x => x.Id == treeId).BehaviorTreeRoot;
        await editor.SelectNodes(new[] { editor.Root.MainTree.ChildrenAsList.Items.Single() });
        await WaitFor(() => File.GetLastWriteTimeUtc(savedFile) > written); // the tree selected in the editor is saved first

        await EditorScreen.ChangeAsync(container, editor, "SourceCode", "return false;");

        await WaitFor(() => File.ReadAllText(savedFile).Contains("return false;"));
    }

    [Fact]
    public async Task AFileAddedToAScriptNodeFromATemplateIsSavedAndBackInItsProjectAtTheNextStart()
    {
        SaveTree(Node(new ExecuteScriptNodeProperties { ProjectProperties = Project("return false;") }));
        using (var container = StartContainer.Create("--appDataDirectory", dataDirectory))
        {
            using var editor = container.Resolve<IReactiveBehaviorTreeEditor>();
            editor.Root = (IBehaviorTreeRootNode) Assert.Single(container.Resolve<IEyeSharedServices>().BehaviorTrees.Items, x => x.Id == treeId).BehaviorTreeRoot;
            await editor.SelectNodes(new[] { editor.Root.MainTree.ChildrenAsList.Items.Single() });
            await EditorScreen.ChangeAsync(container, editor, "AddItem", "Script");
            await EditorScreen.ChangeAsync(container, editor, "AddItem", "Script"); // Script1.cs: a class named Script is the script's own
            await WaitFor(() => File.ReadAllText(savedFile).Contains("public class Script1")); // no other edit: the file alone is a change
        }

        var written = File.GetLastWriteTimeUtc(savedFile);
        using var next = StartContainer.Create("--appDataDirectory", dataDirectory);
        var root = (IBehaviorTreeRootNode) Assert.Single(next.Resolve<IEyeSharedServices>().BehaviorTrees.Items, x => x.Id == treeId).BehaviorTreeRoot;
        var script = ((ExecuteScriptNode) root.MainTree.ChildrenAsList.Items.Single()).Script;
        Assert.Contains(script.Workspace.CurrentSolution.GetProject(script.ContainerProjectId)!.Documents, x => x.Name == "Script1.cs");
        await Task.Delay(3500); // past the autosave periods of node, root and tree: loading the files is no change, the tree is not written again
        Assert.Equal(written, File.GetLastWriteTimeUtc(savedFile));
    }

    [Fact]
    public async Task ChildrenTickInTheirShownAndSavedOrder()
    {
        SaveTree(Node(new SelectorNodeProperties(), Fixed(NodeStatus.Success), Fixed(NodeStatus.Success), Fixed(NodeStatus.Success)));
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        using var editor = container.Resolve<IReactiveBehaviorTreeEditor>();
        editor.Root = (IBehaviorTreeRootNode) Assert.Single(container.Resolve<IEyeSharedServices>().BehaviorTrees.Items, x => x.Id == treeId).BehaviorTreeRoot;
        var selector = editor.Root.MainTree.ChildrenAsList.Items.Single();

        await editor.MoveNodeUpCommand.ExecuteAsync(selector.ChildrenAsList.Items.Last()); // shown and saved: first, third, second
        var moved = DateTime.Now;
        await WaitFor(() => selector.LastTickTimestamp > moved);

        Assert.Equal(new NodeStatus?[] { NodeStatus.Success, null, null }, selector.ChildrenAsList.Items.Select(x => x.Status));
    }

    [Fact]
    public async Task TwoMovesAndADeleteInTheEditorAreSaved()
    {
        SaveTree(Node(new SelectorNodeProperties(), Fixed(NodeStatus.Success), Fixed(NodeStatus.Success), Fixed(NodeStatus.Success)));
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        using var editor = container.Resolve<IReactiveBehaviorTreeEditor>();
        editor.Root = (IBehaviorTreeRootNode) Assert.Single(container.Resolve<IEyeSharedServices>().BehaviorTrees.Items, x => x.Id == treeId).BehaviorTreeRoot;
        var selector = editor.Root.MainTree.ChildrenAsList.Items.Single();
        var ids = selector.ChildrenAsList.Items.Select(x => ((INode) x).Id).ToArray();

        await editor.MoveNodeUpCommand.ExecuteAsync(selector.ChildrenAsList.Items.Last()); // first, third, second
        await editor.MoveNodeUpCommand.ExecuteAsync(selector.ChildrenAsList.Items.ElementAt(1)); // third, first, second
        await editor.SelectNodes(new[] { selector.ChildrenAsList.Items.Last() });
        await editor.DeleteSelectedCommand.ExecuteAsync(); // third, first

        await WaitFor(() => File.ReadAllText(savedFile) is var saved && !saved.Contains(ids[1]) && saved.IndexOf(ids[2]) < saved.IndexOf(ids[0]));
    }

    [Fact]
    public void TheEditorOffersTheNodeKindsThePartsRegister()
    {
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        using var editor = container.Resolve<IReactiveBehaviorTreeEditor>();

        Assert.Superset(new HashSet<string> { "Sequence", "Color Check", "Image Search", "ML Search", "ML Find Class", "Key Press" }, editor.KnownNodes.Items.Select(x => x.Name).ToHashSet());
    }

    [Fact]
    public async Task AKeyPressAddedThroughTheEditorIsSavedAndLoadedAtTheNextStart()
    {
        // The selector stops at its first child, so no key press is ticked (no key is sent here).
        SaveTree(Node(new SelectorNodeProperties(), Fixed(NodeStatus.Success), Node(new KeyPressActionNodeProperties { Key = "A" })));
        using (var container = StartContainer.Create("--appDataDirectory", dataDirectory))
        {
            using var editor = container.Resolve<IReactiveBehaviorTreeEditor>();
            editor.Root = (IBehaviorTreeRootNode) Assert.Single(container.Resolve<IEyeSharedServices>().BehaviorTrees.Items, x => x.Id == treeId).BehaviorTreeRoot;
            await editor.SelectNodes(new[] { editor.Root.MainTree.ChildrenAsList.Items.Single() });
            await editor.AddNewNodeCommand.ExecuteAsync(editor.KnownNodes.Items.Single(x => x.Name == "Key Press"));
            await WaitFor(() => File.ReadAllText(savedFile).Split("\"Key\":").Length == 3);
        }

        using var next = StartContainer.Create("--appDataDirectory", dataDirectory);
        var root = (IBehaviorTreeRootNode) Assert.Single(next.Resolve<IEyeSharedServices>().BehaviorTrees.Items, x => x.Id == treeId).BehaviorTreeRoot;
        var keyPresses = root.MainTree.ChildrenAsList.Items.Single().ChildrenAsList.Items.Skip(1).Cast<KeyPressActionNode>().ToArray();
        Assert.Equal(new[] { "A", null }, keyPresses.Select(x => x.Properties.Key));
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

    /// <summary>
    /// Saves a tree built from the properties (and the given items beside it) through the first start's model, as the
    /// program saves them.
    /// </summary>
    internal void SaveTree(BTNodePropertiesBase node, AuraEvaluatorProperties enablingCondition = null, params EyeItemProperties[] items)
    {
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        var rootProperties = Node(new BehaviorTreeRootProperties { MainTreeId = "Main", EnablingCondition = enablingCondition, TickPeriod = new TimePeriodProperties { Min = TimeSpan.FromMilliseconds(20), Max = TimeSpan.FromMilliseconds(20) } },
            Node(new BehaviorTreeNodeProperties(), node) with { Id = "Main" });
        var properties = new AuraBehaviorTreeProperties { Id = treeId, Name = treeId, Path = string.Empty, IsLoaded = true, TreeRoot = (BehaviorTreeRootProperties) rootProperties };
        var accessor = container.Resolve<IEyePropertiesFileAccessorV1<EyeItemProperties>>();
        var folder = container.Resolve<EyeSharedServices>().AurasFolder;
        foreach (var item in items)
        {
            accessor.Save(folder, false, item).GetAwaiter().GetResult();
        }

        using var tree = container.Resolve<IEyeEntityFactory>().Create<IEyeItem>(properties);
        savedFile = accessor.Save(folder, false, (EyeItemProperties) tree.Properties).GetAwaiter().GetResult().FullName;
    }

    private static LorraLia.Scripting.Projects.EyeProjectProperties Project(string source) => new()
    {
        Files = new[] { new LorraLia.Scripting.Projects.EyeProjectFile { Name = "Script.csx", Path = "Script.csx", Content = source } }
    };

    private static BTNodePropertiesBase Fixed(NodeStatus status) => Node(new FixedStatusNodeProperties { Status = status });

    internal static BTNodePropertiesBase Node(BTNodePropertiesBase properties, params BTNodePropertiesBase[] children)
    {
        properties.Id = Guid.NewGuid().ToString("N");
        properties.Children = children.Select(x => new PoeConfigMetadata<IAuraProperties>(x)).ToList();
        return properties;
    }
}
