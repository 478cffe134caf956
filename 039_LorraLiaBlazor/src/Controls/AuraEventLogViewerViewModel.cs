/*
 * Holds the state behind the event log viewer: pause and enable flags, filter settings with every
 * category shown and the level floor at Debug by default, scroll commands, and the EventLog
 * collection of LogRecord entries that the view renders.
 */
using System;
using System.Reactive.Disposables;
using DynamicData;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;
using Unity;

namespace LorraLia.Blazor.Controls
{
    public sealed class AuraEventLogViewerViewModel : DisposableReactiveObjectWithLogger
    {
        public bool IsPaused { get; set; }

        public bool IsEnabled { get; set; }

        public IReadOnlyObservableCollection<LogRecord> EventLog { get; }
        
        public int TotalEvents { get; }

        public string FilterText { get; set; }

        public CommandWrapper ScrollToBottom { get; }

        public CommandWrapper ScrollToTop { get; }
        
        public bool ShowCompilerMessages { get; set; } = true;
   
        public bool ShowAuraMessages { get; set; } = true;

        public bool ShowScriptMessages { get; set; } = true;

        public bool ShowSystemMessages { get; set; } = true;

        public bool ShowCommunicationMessages { get; set; } = true;
        
        public FluentLogLevel MinLogLevel { get; set; } = FluentLogLevel.Debug;
        
        public Func<LogRecord, AnnotatedBoolean> Filter { get; }
      
        public readonly struct LogRecord
        {
            /// <summary>
            /// Shared by every LogRecord and pre-incremented in the constructor, so the first
            /// record gets Id 1 and each later one the next number.
            /// </summary>
            private static long GlobalIdx;
            
            public long Id { get; }
            
            public AuraEvent Event { get; }
            
            public bool? IsActive { get; }
            
            public string SenderInfo { get; }

            public LogRecord(AuraEvent source)
            {
                Id = ++GlobalIdx;
                Event = source;
                // Null when the context is missing or does not implement IAuraContext; the view
                // shows such rows with an empty Active cell.
                IsActive = (Event.Context as IAuraContext)?.IsActive;
                // The sender as described by the event itself.
                SenderInfo = Event.SenderInfo;
            }
        }
    }
}
