/*
 * Base for tree items bound to behavior-tree nodes, with a helper that formats an annotated
 * boolean for HTML.
 */
using LorraLia.BehaviorTree.Nodes;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor;

public abstract class BTTreeItemBase<T> : BlazorReactiveComponent<T>
    where T : class, IBTNode
{
    protected string ToHtml(AnnotatedBoolean annotatedBoolean)
    {
        // Null input gives null, and each newline in the joined text becomes a <br> tag.
        return annotatedBoolean == null ? null : $"{annotatedBoolean.Value}: {annotatedBoolean.Annotation}".Replace("\n", "<br>");
    }
}
