/*
 * Item that carries a REPL project and its continuous compiler, plus linked auras and a context.
 */
using LorraLia.Repl;
using LorraLia.Scripting.Services;
using LorraLia.Shared;
using LorraLia.Shared.Model;

namespace LorraLia.Scripting.Projects;

public interface IHasReplProject : IHasLinkedAuras, IHasContext
{
    IReplProject Project { get; }
    IContinuousCompiler Compiler { get; }
}
