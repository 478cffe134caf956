/*
 * Adapts the generic script executor to triggers, whose scripts yield a nullable bool, by sealing
 * RunInternal to forward to Execute.
 */
using DynamicData;
using DynamicData.Binding;
using LorraLia.CsScriptAuras.UserSpace;
using LorraLia.Scripting.Api;
using LorraLia.Shared;
using JetBrains.Annotations;
using TordaLor.Scaffolding;

namespace LorraLia.CsScriptAuras.Triggers.CsharpScript;

public abstract class CsharpScriptTriggerExecutor : CsharpScriptExecutor<bool?>, ICsharpScriptTriggerExecutor
{
    /// <summary>
    /// Not async: the task from Execute is returned as is, and anything Execute throws before
    /// returning a task is thrown out of Run directly.
    /// </summary>
    protected sealed override Task<bool?> RunInternal(CancellationToken cancellationToken)
    {
        return Execute(cancellationToken);
    }

    protected abstract Task<bool?> Execute(CancellationToken cancellationToken);
}
