using System.Linq;
using DynamicData;
using DynamicData.Binding;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.BehaviorTree.Services;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;
using Unity;
using Unity.Extension;

namespace LorraLia.BehaviorTree.Prism;

public class BehaviorTreeRegistrations : UnityContainerExtension
{
    /// <summary>
    /// Registers the node storage, the editor and every node class of this assembly that is marked with [AuraEntity], so
    /// nodes can be created from their stored properties.
    /// </summary>
    protected override void Initialize()
    {
        Container.RegisterSingleton<IBTNodeStorage, BTNodeStorage>();
        Container.RegisterType<IReactiveBehaviorTreeEditor, ReactiveBehaviorTreeEditorViewModel>();
        var registrator = Container.Resolve<IAuraRegistrator>();
        var register = typeof(IAuraRegistrator).GetMethods()
            .Single(x => x.Name == nameof(IAuraRegistrator.Register) && x.GetGenericArguments().Length == 1);
        var nodeTypes = typeof(BehaviorTreeRegistrations).Assembly.GetTypes()
            .Where(x => !x.IsAbstract && x.IsDefined(typeof(AuraEntityAttribute), inherit: false) && typeof(IAuraObject).IsAssignableFrom(x));
        foreach (var nodeType in nodeTypes)
        {
            register.MakeGenericMethod(nodeType).Invoke(registrator, null);
        }
    }
}
