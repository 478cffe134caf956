/*
 * Item that carries an aura script together with its runner, a stream of logging events, linked
 * auras and a context.
 */
using System;
using LorraLia.Repl;
using LorraLia.Scripting.Api;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;

namespace LorraLia.Scripting.Projects;

public interface IHasAuraScriptProject : IHasLinkedAuras, IHasContext
{
    IAuraScript Script { get; }
    IObservable<AuraEvent> LoggingEvents { get; }
    IAuraScriptRunner ScriptRunner { get; }
}
