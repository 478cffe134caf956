/*
 * Contract for an event log source: two observable lists of log records, a minimum log level, a
 * pause switch, show switches per message category, a filter text, two record filters and a method
 * that clears the log.
 */
using DynamicData;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls.EventViewer
{
    public interface IAuraEventDataSource : IDisposableReactiveObject
    {
        /// <summary>
        /// EventLog and Events are read-only DynamicData lists, so consumers observe changes
        /// through them rather than add or remove records.
        /// </summary>
        IObservableList<EventLogRecord> EventLog { get; }
        
        IObservableList<EventLogRecord> Events { get; }
        
        FluentLogLevel MinLogLevel { get; set; }
        
        bool IsPaused { get; set; }
        
        bool ShowCompilerMessages { get; set; }
        
        bool ShowAuraMessages { get; set; }
        
        bool ShowScriptMessages { get; set; }
        
        bool ShowSystemMessages { get; set; }
        
        bool ShowCommunicationMessages { get; set; }

        bool ShowInputs { get; set; }
        
        bool ShowConsoleMessages { get; set; }
        
        bool ShowFilter { get; set; }
        
        string FilterText { get; set; }

        /// <summary>
        /// Filters of the list view: one for the settings that rarely change, one for the rest.
        /// </summary>
        Func<EventLogRecord, AnnotatedBoolean> StaticFilter { get; }

        Func<EventLogRecord, AnnotatedBoolean> DynamicFilter { get; }
        
        void Clear();
    }
}
