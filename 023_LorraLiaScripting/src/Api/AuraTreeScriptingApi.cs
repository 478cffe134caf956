using System.Collections.Generic;
using System.Linq;
using DynamicData;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Triggers;
using TordaLor.Scaffolding;

namespace LorraLia.Scripting.Api;

/// <summary>
/// The aura tree as the script sees it, over the shared services of its context: paths are found from the folder
/// of the item the script runs in; Find answers null for a missing item, Get throws. Every tree can also be run as
/// a macro.
/// </summary>
public sealed class AuraTreeScriptingApi : ScriptingApiBase, IAuraTreeScriptingApi
{
    private IObservableList<IFolderAccessor> folders;
    private IObservableList<IAuraAccessor> auras;
    private IObservableList<IBehaviorTreeAccessor> behaviorTrees;
    private IObservableList<IMacroAccessor> macros;

    public override string Name => "AuraTree";

    public IAuraAccessor Aura => (Context as IAura ?? Services.FindAuraByPath(string.Empty, Context.FullPath)) is { } aura ? new AuraAccessor(aura) : null;

    public IFolderAccessor Folder => (Context as IFolder ?? (Context as IEyeItem)?.ParentFolder ?? Services.FindFolderByPath(string.Empty, Context.Path)) is { } folder ? new FolderAccessor(folder) : null;

    public IObservableList<IFolderAccessor> Folders => folders ??= Services.Folders.Connect().Transform(x => (IFolderAccessor) new FolderAccessor(x)).AsObservableList().AddTo(Anchors);

    public IObservableList<IAuraAccessor> Auras => auras ??= Services.Auras.Connect().Transform(x => (IAuraAccessor) new AuraAccessor(x)).AsObservableList().AddTo(Anchors);

    public IObservableList<IBehaviorTreeAccessor> BehaviorTrees => behaviorTrees ??= Services.BehaviorTrees.Connect().Transform(x => (IBehaviorTreeAccessor) new BehaviorTreeAccessor(x)).AsObservableList().AddTo(Anchors);

    public IObservableList<IMacroAccessor> Macros => macros ??= Services.BehaviorTrees.Connect().Transform(x => (IMacroAccessor) new MacroAccessor(x)).AsObservableList().AddTo(Anchors);

    public IAuraAccessor FindAuraByPath(string path)
    {
        return Services.FindAuraByPath(Context.Path, path) is { } aura ? new AuraAccessor(aura) : null;
    }

    public IAuraAccessor GetAuraByPath(string path)
    {
        return FindAuraByPath(path) ?? throw new KeyNotFoundException($"Aura {path} is not found");
    }

    public IFolderAccessor FindFolderByPath(string path)
    {
        return Services.FindFolderByPath(Context.Path, path) is { } folder ? new FolderAccessor(folder) : null;
    }

    public IFolderAccessor GetFolderByPath(string path)
    {
        return FindFolderByPath(path) ?? throw new KeyNotFoundException($"Folder {path} is not found");
    }

    public IBehaviorTreeAccessor FindBehaviorTreeByPath(string path)
    {
        return Services.FindBehaviorTreeByPath(Context.Path, path) is { } tree ? new BehaviorTreeAccessor(tree) : null;
    }

    public IBehaviorTreeAccessor GetBehaviorTreeByPath(string path)
    {
        return FindBehaviorTreeByPath(path) ?? throw new KeyNotFoundException($"Behavior tree {path} is not found");
    }

    public IMacroAccessor FindMacroByPath(string path)
    {
        return Services.FindBehaviorTreeByPath(Context.Path, path) is { } tree ? new MacroAccessor(tree) : null;
    }

    public IMacroAccessor GetMacroByPath(string path)
    {
        return FindMacroByPath(path) ?? throw new KeyNotFoundException($"Macro {path} is not found");
    }

    /// <summary>
    /// The first trigger of that type of the aura at the path.
    /// </summary>
    public TTrigger GetTriggerByPath<TTrigger>(string path) where TTrigger : IAuraTrigger
    {
        var triggers = GetAuraByPath(path).Triggers.Items.OfType<TTrigger>().ToArray();
        return triggers.Length > 0 ? triggers[0] : throw new KeyNotFoundException($"Aura {path} has no trigger of type {typeof(TTrigger).Name}");
    }

    /// <summary>
    /// The first action of that type that the aura at the path runs (on entering, while active, on exiting).
    /// </summary>
    public TAction GetActionByPath<TAction>(string path) where TAction : IAuraAction
    {
        var aura = GetAuraByPath(path);
        var actions = aura.OnEnterActions.Items.Concat(aura.WhileActiveActions.Items).Concat(aura.OnExitActions.Items).OfType<TAction>().ToArray();
        return actions.Length > 0 ? actions[0] : throw new KeyNotFoundException($"Aura {path} has no action of type {typeof(TAction).Name}");
    }
}
