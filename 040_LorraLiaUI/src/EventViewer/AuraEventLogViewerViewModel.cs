/*
 * Collects events from the logging service into a source list, projects each one into an
 * EventLogRecord for display, and exposes toggles, a text filter and commands for a view to bind
 * to. The source list and both subscriptions are added to Anchors, so they are released together
 * when the view model is disposed. Filter is handed out as a delegate and is never applied to the
 * stored list, so changing a toggle or the filter text removes no stored event.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AntDesign;
using DynamicData;
using DynamicData.Kernel;
using LorraLia.Blazor.Controls.EventViewer;
using LorraLia.Shared;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Services;
using LorraLia.UI.Core;
using TordaLor.Common;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.UI.EventViewer;

public sealed class AuraEventLogViewerViewModel : DisposableReactiveObjectWithLogger, IHasName, ICanBeSelected
{
    public AuraEventLogViewerViewModel(IAuraEventLoggingService eventLoggingService)
    {
        var events = new SourceList<AuraEvent>().AddTo(Anchors);
        Events = events;
        var eventLog = new DynamicData.Binding.ObservableCollectionExtended<EventLogRecord>();
        EventLog = new ReadOnlyObservableCollectionEx<EventLogRecord>(eventLog);
        // Each AuraEvent added to or removed from the source list is mirrored into eventLog as a
        // new EventLogRecord, which keeps EventLog in the same order as Events; clearing the
        // source list clears the bound collection too.
        events.Connect()
            .Transform(x => new EventLogRecord(x))
            .Bind(eventLog)
            .Subscribe()
            .AddTo(Anchors);

        // The IsEnabled and IsPaused check runs as each event arrives, so events raised while
        // paused or disabled are dropped rather than buffered.
        eventLoggingService.Events
            .Where(_ => IsEnabled && !IsPaused)
            .Subscribe(x => events.Add(x))
            .AddTo(Anchors);

        Filter = record => PassesFilter(record);
        Clear = CommandWrapper.Create(() => events.Clear());
        // The scroll commands only change RefreshIndex, with top decrementing it and bottom
        // incrementing it, so each press produces a new value; no scrolling happens here.
        ScrollToTop = CommandWrapper.Create(() => RefreshIndex--);
        ScrollToBottom = CommandWrapper.Create(() => RefreshIndex++);
    }

    public bool ShowFilter { get; set; } = true;

    public bool IsPaused { get; set; }

    public bool IsEnabled { get; set; } = true;

    public bool GenerateRandomHtmlEvents { get; set; }
        
    public bool GenerateRandomEvents { get; set; }

    public IReadOnlyObservableCollection<EventLogRecord> EventLog { get; }

    public IObservableList<AuraEvent> Events { get; }

    public int RefreshIndex { get; private set; }

    public string FilterText { get; set; } = "";

    public ICommandWrapper ScrollToBottom { get; }
        
    public ICommandWrapper ScrollToTop { get; }
        
    public ICommandWrapper Clear { get; }

    public bool ShowCompilerMessages { get; set; } = true;

    public bool ShowAuraMessages { get; set; } = true;

    public bool ShowScriptMessages { get; set; } = true;

    public bool ShowSystemMessages { get; set; } = true;

    public bool ShowCommunicationMessages { get; set; }

    public bool ShowInputs { get; set; } = true;

    public FluentLogLevel MinLogLevel { get; set; } = FluentLogLevel.Trace;

    public Func<EventLogRecord, AnnotatedBoolean> Filter { get; }

    public string Name => "Events";

    public bool IsSelected { get; set; }

    /// <summary>
    /// Checks run in the order level, then category, then text, and the first one that fails
    /// returns false with a reason naming it. For example, with MinLogLevel set to Warning, an
    /// Information event fails at the level check whatever its text.
    /// </summary>
    private AnnotatedBoolean PassesFilter(EventLogRecord record)
    {
        var auraEvent = record.Event;
        if (auraEvent.Loglevel < MinLogLevel)
        {
            return new AnnotatedBoolean(false, $"Level {auraEvent.Loglevel} is below {MinLogLevel}");
        }

        // Categories not listed here are always shown; Communications starts hidden because
        // ShowCommunicationMessages defaults to false.
        var categoryIsShown = auraEvent.Category switch
        {
            AuraEventCategory.Compiler => ShowCompilerMessages,
            AuraEventCategory.Aura => ShowAuraMessages,
            AuraEventCategory.Script => ShowScriptMessages,
            AuraEventCategory.System => ShowSystemMessages,
            AuraEventCategory.Communications => ShowCommunicationMessages,
            AuraEventCategory.Inputs => ShowInputs,
            _ => true
        };
        if (!categoryIsShown)
        {
            return new AnnotatedBoolean(false, $"Category {auraEvent.Category} is hidden");
        }

        // An empty FilterText lets every record through; otherwise the match is a case-insensitive
        // substring test, and a null event text counts as empty, so it fails any non-empty filter.
        return string.IsNullOrEmpty(FilterText) || (auraEvent.Text ?? string.Empty).Contains(FilterText, StringComparison.OrdinalIgnoreCase)
            ? new AnnotatedBoolean(true)
            : new AnnotatedBoolean(false, $"Text does not contain {FilterText}");
    }
}
