/*
 * Class-only attribute that gives a node class a settable category name.
 */
using System;

namespace LorraLia.BehaviorTree.Scaffolding;

[AttributeUsage(AttributeTargets.Class)]
public sealed class NodeAttribute : Attribute
{
    public string Category { get; set; }
}
