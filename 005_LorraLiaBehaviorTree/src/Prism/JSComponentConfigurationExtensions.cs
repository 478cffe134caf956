/*
 * Static class in the Prism namespace that declares no members.
 */
using BlazorReteJs;
using Microsoft.AspNetCore.Components.Web;

namespace LorraLia.BehaviorTree.Prism;

public static class JSComponentConfigurationExtensions
{
}
