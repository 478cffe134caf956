using System;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Decorators;

public class RetryUntilSuccessfulNode : DecoratorNode<RetryUntilSuccessfulNodeProperties>
{
    /// <summary>
    /// Upper bound on attempts kept as plain state; nothing here checks it for zero or negative
    /// values.
    /// </summary>
    public int MaxAttempts { get; set; }

    /// <summary>
    /// XmlName must stay equal to the class name, since it is the element name used when trees are
    /// saved.
    /// </summary>
    public override string XmlName => nameof(RetryUntilSuccessfulNode);
}

public sealed record RetryUntilSuccessfulNodeProperties : DecoratorNodePropertiesBase
{
    /// <summary>
    /// Version is stored with the properties so saved data can be told apart by format.
    /// </summary>
    public override int Version { get; set; }
}
