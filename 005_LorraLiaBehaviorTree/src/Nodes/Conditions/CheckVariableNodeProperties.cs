/*
 * Stores a condition node's settings: a version number, plus a project property set that starts as
 * a new default instance, so it is not null after construction.
 */
using System;
using LorraLia.Scripting.Projects;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using TordaLor;

namespace LorraLia.BehaviorTree.Nodes.Conditions
{
    public sealed record CheckVariableNodeProperties : BTConditionNodePropertiesBase
    {
        public sealed override int Version { get; set; }
        
        public EyeProjectProperties ProjectProperties { get; set; } = new();
    }
}
