/*
 * Writes the in-memory buffer of log4net events to backbuffer.log in the report directory and
 * yields one report item that describes the time span covered, without setting Attached.
 * EventAppender republishes each log4net event it receives through an observable, and
 * PushBackbuffer adds one event to the buffer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Subjects;
using log4net.Appender;
using log4net.Core;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.UI.Providers;

internal sealed class LogBufferReportProvider : DisposableReactiveObject, IExceptionReportItemProvider
{
    private static readonly IFluentLog Log = typeof(LogBufferReportProvider).PrepareLogger();
    private readonly CircularBuffer<LoggingEvent> backbuffer;

    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo targetDirectory)
    {
        Log.Debug($"Collecting logs in {targetDirectory.FullName}");
        // An empty buffer yields no item and creates no file.
        if (backbuffer.IsEmpty)
        {
            Log.Debug("Backbuffer is empty");
            yield break;
        }

        var logFile = new FileInfo(Path.Combine(targetDirectory.FullName, "backbuffer.log"));

        // The first and last buffered events supply the timestamps for the debug line and the item
        // description.
        var firstEvent = backbuffer.Front();
        var lastEvent = backbuffer.Back();

        Log.Debug(() => $"Writing {firstEvent.TimeStamp} - {lastEvent.TimeStamp} to {logFile}");

        using (var d = logFile.OpenWrite())
        using (var sw = new StreamWriter(d))
        {
            foreach (var loggingEvent in backbuffer)
            {
                // Only the rendered message is written, so timestamps and levels appear only if
                // the message text carries them.
                sw.WriteLine(loggingEvent.RenderedMessage);
            }
        }

        yield return new ExceptionReportItem
        {
            Description = $"Backbuffer[{backbuffer.Size}], starting at {firstEvent.TimeStamp}, ending at {lastEvent.TimeStamp}",
            Attachment = logFile
        };
    }

    private class EventAppender : AppenderSkeleton
    {
        private readonly ISubject<LoggingEvent> events = new Subject<LoggingEvent>();

        public IObservable<LoggingEvent> Events => events;

        protected override void Append(LoggingEvent loggingEvent)
        {
            // The Subject passes the event synchronously to current subscribers and does not
            // replay earlier events to later ones.
            events.OnNext(loggingEvent);
        }
    }

    private void PushBackbuffer(LoggingEvent loggingEvent)
    {
        backbuffer.PushBack(loggingEvent);
    }
}
