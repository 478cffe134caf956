/*
 * Keeps received log4net events in a buffer and, when a report is prepared, writes their rendered
 * messages to one attachment file in the destination folder. Prepare is an iterator, so the file
 * is only written once a caller starts enumerating it. OnEvent is the shown path that adds events,
 * and the nested appender republishes each appended event on an observable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reactive.Subjects;
using TordaLor.Scaffolding;
using log4net.Appender;
using log4net.Core;
using TordaLor.Logging;

namespace TordaLor.UI.Providers;

internal sealed class LogBufferReportProvider : DisposableReactiveObject, IExceptionReportItemProvider
{
    private static readonly IFluentLog Log = typeof(LogBufferReportProvider).PrepareLogger();
    private readonly CircularBuffer<LoggingEvent> buffer = new();

    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo destination)
    {
        Log.Debug($"Preparing list of attachments");
        // An empty buffer yields no item and creates no file.
        if (buffer.IsEmpty)
        {
            Log.Debug($"No log events registered for attachment");
            yield break;
        }

        var file = new FileInfo(Path.Combine(destination.FullName, "LatestLogMessages.log"));
        // Front and Back give the events whose timestamps bound the range shown in the
        // description.
        var firstEvent = buffer.Front();
        var lastEvent = buffer.Back();
        Log.Debug($"Preparing attachment with log message");
        using (var stream = file.OpenWrite())
        using (var writer = new StreamWriter(stream))
        {
            foreach (var logEvent in buffer)
            {
                writer.WriteLine(logEvent.RenderedMessage);
            }
        }
        
        yield return new ExceptionReportItem
        {
            Description = $"Last {buffer.Size} events in log: {firstEvent.TimeStamp} - {lastEvent.TimeStamp}",
            Attachment = file
        };
    }

    private void OnEvent(LoggingEvent logEvent)
    {
        buffer.PushBack(logEvent);
    }

    private class ObservableLogAppender : AppenderSkeleton
    {
        private readonly ISubject<LoggingEvent> events = new Subject<LoggingEvent>();

        public IObservable<LoggingEvent> Events => events;

        /// <summary>
        /// Subject calls its subscribers synchronously, on the thread that logged the event.
        /// </summary>
        protected override void Append(LoggingEvent loggingEvent)
        {
            events.OnNext(loggingEvent);
        }
    }
}
