/*
 * Renders one fixed outline Ant Design icon and provides static helpers that turn a node's runtime
 * type into an icon id. BehaviorTreeNodeIcon and BehaviorTreeNodeLabel call ResolveNodeIconId,
 * which delegates to ResolveIconNameByType.
 */
using System;
using AntDesign;
using LorraLia.BehaviorTree.Nodes;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor;

public class BehaviorTreeIcons : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Icon>(0);

        // The icon type is a constant, so this component ignores any node.
        builder.AddAttribute(1, nameof(Icon.Type), "OpenAI");
        builder.AddAttribute(2, "Theme", IconThemeType.Outline);
        builder.CloseComponent();
    }

    public static string ResolveNodeIconId(INodeBase node)
    {
        // GetType gives the runtime type, so node must not be null.
        return ResolveIconNameByType(node.GetType());
    }

    public static string ResolveIconNameByType(Type type)
    {
        // Only the short type name is used, so same-named types in different namespaces resolve to
        // the same id.
        var propertyName = "PropertyIcon_{0}".Format(type.Name.TrimEnd("Properties", "Node"));
        return propertyName;
    }
}
