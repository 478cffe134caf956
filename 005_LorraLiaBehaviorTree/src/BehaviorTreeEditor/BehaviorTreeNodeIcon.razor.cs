/*
 * Renders a small outline Ant Design icon for one node, using the id that BehaviorTreeIcons
 * derives from the node's runtime type.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AntDesign;
using LorraLia.BehaviorTree.Nodes;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;
using TordaLor.Scaffolding;
using TordaLor.Strings;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor;

public class BehaviorTreeNodeIcon : BlazorReactiveComponent<INodeBase>
{
    public string SvgIconId => BehaviorTreeIcons.ResolveNodeIconId(ViewModel);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Icon>(0);

        // IfNullOrEmpty supplies OpenAI as the type when the resolved id is null or empty, the
        // same icon BehaviorTreeIcons renders.
        builder.AddAttribute(1, "Type", SvgIconId.IfNullOrEmpty("OpenAI"));
        builder.AddAttribute(2, "Theme", IconThemeType.Outline);
        builder.AddAttribute(3, "Size", "small");

        builder.CloseComponent();
    }
}
