using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Actions.ExecuteMacro;

/// <summary>
/// Step that runs the linked macro to its end: its tree is ticked until it stops running. Does
/// nothing when no macro is linked.
/// </summary>
internal sealed class ExecuteMacroActionViewModel : AuraActionBase<ExecuteMacroActionProperties>, IExecuteMacroAction
{
    public ExecuteMacroActionViewModel(IAuraListStateEvaluator linkedAuras)
    {
        LinkedAuras = linkedAuras.InheritContext(this).AddTo(Anchors);
        RaisePropertiesWhen(linkedAuras);
    }

    public IAuraListStateEvaluator LinkedAuras { get; }

    protected override void VisitLoad(ExecuteMacroActionProperties properties)
    {
        base.VisitLoad(properties);
        LinkedAuras.Properties = properties.EvaluatorProperties;
    }

    protected override void VisitSave(ExecuteMacroActionProperties properties)
    {
        base.VisitSave(properties);
        properties.EvaluatorProperties = LinkedAuras.Properties;
    }

    protected override async Task ExecuteInternal(CancellationToken cancellationToken)
    {
        var macro = LinkedAuras.BehaviorTreesById.Items.FirstOrDefault();
        if (macro == null)
        {
            return;
        }

        NodeStatus status;
        do
        {
            cancellationToken.ThrowIfCancellationRequested();
            status = await macro.Tick(cancellationToken);
        } while (status == NodeStatus.Running);
    }
}
