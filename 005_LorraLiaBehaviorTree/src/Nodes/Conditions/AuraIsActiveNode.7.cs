/*
 * Condition node written to XML as IsAuraActive. It has the same aura identifier, evaluator and
 * read-only aura members as the ExecuteAura action, but derives from ConditionNode instead of
 * ActionNode.
 */
using System.Reactive.Disposables;
using DynamicData;
using LorraLia.BehaviorTree.Nodes.Actions;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

public sealed class AuraIsActiveNode : ConditionNode<AuraIsActiveNodeProperties>
{
    public override string XmlName => "IsAuraActive";

    [AuraProperty]
    public string AuraId
    {
        get => Property<string>();
        set => Property(value);
    }

    public IAuraListEvaluator Evaluator => MandatoryServiceLocator.Get<IAuraListEvaluator>();

    /// <summary>
    /// This has only a getter, so the value is read back through Property and cannot be assigned
    /// through this member.
    /// </summary>
    public IAura Aura
    {
        get => Property<IAura>();
    }
}
