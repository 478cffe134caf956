/*
 * Names three text formats: HTML, Markdown and plain text.
 */
namespace LorraLia.BehaviorTree.Nodes;

public enum BTTextFormat
{
    Html,
    Markdown,
    Text
}
