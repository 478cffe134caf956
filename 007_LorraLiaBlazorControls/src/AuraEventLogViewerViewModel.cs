/*
 * Holds the state the log viewer binds to: pause and enable flags, switches for random test
 * events, per-category visibility toggles, a minimum log level, filter text and a filter function.
 * It also holds the scroll and clear commands and the read-only collection of log rows.
 */
using System;
using DynamicData;
using LorraLia.Shared.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;
using TordaLor.Bindings;
using Unity;


namespace LorraLia.Blazor.Controls;

public sealed class AuraEventLogViewerViewModel : DisposableReactiveObjectWithLogger
{
    public bool IsPaused { get; set; } = false;

    public bool IsEnabled { get; set; } = true;

    public bool GenerateRandomHtmlEvents { get; set; }

    public bool GenerateRandomEvents { get; set; }

    /// <summary>
    /// A read-only value row built from one AuraEvent. The constructor reads Id, IsHtml and
    /// SenderInfo once, so the row keeps the values they had at that moment.
    /// </summary>
    public readonly struct LogRecord
    {
        private static long GlobalIdx;
        
        public long Id { get; }
        
        public AuraEvent Event { get; }
        
        public bool? IsActive { get; }
        
        public bool IsHtml { get; }

        public string SenderInfo { get; }

        public LogRecord(AuraEvent source)
        {
            Id = source.Id;
            Event = source;
            // If the event's source aura is an IEyeCage, the row takes that controller's current
            // IsActive value. Every other source counts as active.
            IsActive = source.SourceAura is IEyeCage commandsController ? commandsController.IsActive.Value : true;
            IsHtml = source.IsHtml;
            SenderInfo = source.SenderInfo;
        }
    }
    
    public IReadOnlyObservableCollection<LogRecord> EventLog { get; }

    /// <summary>
    /// Starts halfway up the int range, at 1073741823, and only this class can change it.
    /// </summary>
    public int RefreshIndex { get; private set; } = int.MaxValue / 2;
    
    public string FilterText { get; set; }    
    
    public ICommandWrapper ScrollToBottom { get; }
    
    public ICommandWrapper ScrollToTop { get; }
    
    public ICommandWrapper Clear { get; }

    public bool ShowCompilerMessages { get; set; } = true;
    
    public bool ShowAuraMessages { get; set; } = true;

    public bool ShowScriptMessages { get; set; } = true;

    public bool ShowSystemMessages { get; set; } = true;

    public bool ShowCommunicationMessages { get; set; } = true;
    
    public FluentLogLevel MinLogLevel { get; set; } = FluentLogLevel.DEBUG;
    
    public Func<LogRecord, AnnotatedBoolean> Filter { get; }
}
