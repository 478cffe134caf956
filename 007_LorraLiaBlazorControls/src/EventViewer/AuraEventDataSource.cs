/*
 * Holds a log of event records in a DynamicData source list and exposes it as a read-only
 * observable list. It also carries viewer settings: a minimum level, filter text, a pause flag,
 * per-category visibility switches and two filter delegates. Rendering code reads these to decide
 * what to show.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using DynamicData;
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls.EventViewer;

public sealed class AuraEventDataSource : DisposableReactiveObject, IAuraEventDataSource
{
    /// <summary>
    /// Stays private so only this class can change the list; readers go through EventLog and its
    /// Connect stream.
    /// </summary>
    private readonly SourceList<EventLogRecord> eventLog = new();

    public IObservableList<EventLogRecord> EventLog => eventLog;

    public IObservableList<EventLogRecord> Events { get; }

    public FluentLogLevel MinLogLevel { get; set; }

    public string FilterText { get; set; }
        
    public bool IsPaused { get; set; }
        
    public bool ShowFilter { get; set; } = true;
        
    public bool ShowCompilerMessages { get; set; } = true;
        
    public bool ShowAuraMessages { get; set; } = true;
        
    public bool ShowScriptMessages { get; set; } = true;
        
    public bool ShowSystemMessages { get; set; } = true;
        
    public bool ShowCommunicationMessages { get; set; } = true;

    public bool ShowInputs { get; set; } = true;

    public bool ShowConsoleMessages { get; set; } = true;

    public Func<EventLogRecord, AnnotatedBoolean> StaticFilter { get; }

    public Func<EventLogRecord, AnnotatedBoolean> DynamicFilter { get; }

    /// <summary>
    /// Empties the source list, so every subscriber of EventLog.Connect() receives the removal as
    /// one change set.
    /// </summary>
    public void Clear()
    {
        eventLog.Clear();
    }
}
