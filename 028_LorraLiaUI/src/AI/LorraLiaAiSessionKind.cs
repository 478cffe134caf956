/*
 * Two AI session kinds; StandardChat is zero, so default(LorraLiaAiSessionKind) yields it.
 */
namespace LorraLia.UI.AI;

public enum LorraLiaAiSessionKind
{
    StandardChat,
    Codex
}
