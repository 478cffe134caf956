/*
 * Blackboard exception that also carries the name of the variable concerned.
 */
using LorraLia.Shared.Model;

namespace LorraLia.BehaviorTree;

public sealed class BlackboardVariableNotFoundException : BlackboardException
{
    public string VariableName { get; }
}
