/*
 * Exception type for blackboard failures that exposes the variable holder involved.
 */
using System;
using LorraLia.Shared.Model;

namespace LorraLia.BehaviorTree;

public class BlackboardException : Exception
{
    public IHasVariables Blackboard { get; }
}
