using DynamicData;
using DynamicData.Binding;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.BehaviorTree.Services;
using LorraLia.Scripting.Metadata;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;
using Unity;
using Unity.Extension;

namespace LorraLia.BehaviorTree.Prism;

public class BehaviorTreeRegistrations : UnityContainerExtension
{
}
