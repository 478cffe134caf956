using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Actions.ExecuteTree;

/// <summary>
/// Step that ticks the linked behavior tree once; does nothing when no tree is linked.
/// </summary>
internal sealed class ExecuteTreeActionViewModel : AuraActionBase<ExecuteTreeActionProperties>, IExecuteTreeAction
{
    public ExecuteTreeActionViewModel(IAuraListStateEvaluator linkedAuras)
    {
        LinkedAuras = linkedAuras.InheritContext(this).AddTo(Anchors);
        RaisePropertiesWhen(linkedAuras);
    }

    public IAuraListStateEvaluator LinkedAuras { get; }

    protected override void VisitLoad(ExecuteTreeActionProperties properties)
    {
        base.VisitLoad(properties);
        LinkedAuras.Properties = properties.EvaluatorProperties;
    }

    protected override void VisitSave(ExecuteTreeActionProperties properties)
    {
        base.VisitSave(properties);
        properties.EvaluatorProperties = LinkedAuras.Properties;
    }

    protected override Task ExecuteInternal(CancellationToken cancellationToken)
    {
        var tree = LinkedAuras.BehaviorTreesById.Items.FirstOrDefault();
        return tree == null ? Task.CompletedTask : tree.Tick(cancellationToken);
    }
}
