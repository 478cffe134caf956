using System.Threading.Tasks;
using LorraLia.BehaviorTree.BehaviorTreeEditor;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Services;
using Microsoft.AspNetCore.Components;

namespace LorraLia.BehaviorTree.Editor;

public partial class BTNodeDescription
{
    [Inject]
    public IBTNodeStorage NodeStorage { get; init; }

    /// <summary>
    /// True while the graph node this description belongs to is selected.
    /// </summary>
    public bool IsActive { get; private set; }

    /// <summary>
    /// The element the description is rendered in.
    /// </summary>
    public ElementReference Element { get; set; }

    private string GetIconName() => Node == null ? null : BehaviorTreeIcons.ResolveIconNameByType(NodeType);

    /// <summary>
    /// Brings the description of the given node into view by focusing its element.
    /// </summary>
    private async Task ScrollToThis(BTNodeId? nodeId)
    {
        if (nodeId == null || Element.Context == null)
        {
            return;
        }

        await Element.FocusAsync(preventScroll: false);
    }
}
