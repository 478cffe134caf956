/*
 * Stored properties of a comment node: text, text format and a Version starting at zero.
 */
using System;

namespace LorraLia.BehaviorTree.Nodes;

public sealed record CommentNodeProperties : BTNodePropertiesBase
{
    public string Text { get; set; }
   
    public BTTextFormat TextFormat { get; set; }
    
    public override int Version { get; set; } = 0;
}
