/*
 * Condition node written to XML as CheckBB. It holds an expression text and a default variable
 * type, and unlike SetBB it has no variable name.
 */
using System;
using System.Reactive.Disposables;
using LorraLia.BehaviorTree.Nodes.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Shared.Utils;
using TordaLor;
using TordaLor.BehaviorTree.Services;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Conditions;

public sealed class CheckBlackboardNode : ConditionNode<CheckBlackboardNodeProperties>
{
    public override string XmlName => "CheckBB";

    [AuraProperty]
    public string ExpressionText
    {
        get => Property<string>();
        set => Property(value);
    }

    /// <summary>
    /// Unlike ExpressionText, this has no AuraProperty tag, although it can be set.
    /// </summary>
    public Type DefaultVariableType
    {
        get => Property<Type>();
        set => Property(value);
    }
}
