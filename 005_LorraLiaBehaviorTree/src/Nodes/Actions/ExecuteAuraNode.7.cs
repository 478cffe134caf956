/*
 * Action node written to XML as ExecuteAura. It holds an editable aura identifier, a read-only
 * aura value and an aura list evaluator, and no tick logic appears here.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Actions;

public sealed class ExecuteAuraNode : ActionNode<ExecuteAuraNodeProperties>
{
    public override string XmlName => "ExecuteAura";

    /// <summary>
    /// AuraId is the only member in this class tagged AuraProperty. Aura and Evaluator do not carry
    /// the tag.
    /// </summary>
    [AuraProperty]
    public string AuraId
    {
        get => Property<string>();
        set => Property(value);
    }

    /// <summary>
    /// The evaluator is looked up from the service locator on every read rather than kept in a
    /// field.
    /// </summary>
    public IAuraListEvaluator Evaluator => MandatoryServiceLocator.Get<IAuraListEvaluator>();

    public IAura Aura
    {
        get => Property<IAura>();
    }
}
