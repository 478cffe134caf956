/*
 * Adapts the generic script executor to actions, whose scripts return nothing: subclasses
 * implement Execute, and RunInternal awaits it and then reports Unit.
 */
using LorraLia.CsScriptAuras.UserSpace;
using JetBrains.Annotations;
using System.Reactive;

namespace LorraLia.CsScriptAuras.Actions.CsharpScript;

[UsedImplicitly]
public abstract class CsharpScriptActionExecutor : CsharpScriptExecutor<Unit>, ICsharpScriptActionExecutor
{
    /// <summary>
    /// Sealed, so every action subclass runs through Execute.
    /// </summary>
    protected sealed override async Task<Unit> RunInternal(CancellationToken cancellationToken)
    {
        await Execute(cancellationToken);
        return Unit.Default;
    }

    protected abstract Task Execute(CancellationToken cancellationToken);
}
