/*
 * Holds two category-name constants; Macro equals its own name, "Macro".
 */
using System;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes;

public static class WellKnownCategories
{
    public const String Macro = nameof(Macro);
    
    public const String BehaviorTree = "Behavior Tree";
}
