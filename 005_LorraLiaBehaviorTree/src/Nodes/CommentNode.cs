/*
 * Node holding annotation text and its format; MaxInputs and MaxOutputs both report zero, and
 * Content always returns null.
 */
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes;

[AuraEntity(Name = "Comment")]
public partial class CommentNode : NodeBase<CommentNodeProperties>
{
    public string Text
    {
        get;
        set;
    }

    public string Content => null;

    public override int MaxOutputs => 0;
    
    public override int MaxInputs => 0;

    public BTTextFormat TextFormat { get; set; }
}
