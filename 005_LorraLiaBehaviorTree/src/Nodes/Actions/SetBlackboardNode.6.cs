/*
 * Action node written to XML as SetBB. It holds a blackboard variable name, an expression text and
 * a default variable type, and each one is read and written through the inherited Property
 * accessors.
 */
using System;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor;
using TordaLor.BehaviorTree.Services;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Actions;

public sealed class SetBlackboardNode : ActionNode<SetBlackboardNodeProperties>
{
    public override string XmlName => "SetBB";

    [AuraProperty]
    public string VariableName
    {
        get => Property<string>();
        set => Property(value);
    }

    [AuraProperty]
    public string ExpressionText
    {
        get => Property<string>();
        set => Property(value);
    }

    /// <summary>
    /// Unlike the two string settings above, this has no AuraProperty tag, although it can still be
    /// set.
    /// </summary>
    public Type DefaultVariableType
    {
        get => Property<Type>();
        set => Property(value);
    }
}
