/*
 * Keeps recent log4net events in a circular buffer and, when an exception report is prepared,
 * writes their rendered messages to recentlogs.txt in the output directory and yields one item
 * pointing at that file. A nested appender republishes each appended event through an observable,
 * and HandleEvent pushes one event into the buffer.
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
    /// <summary>
    /// Prepare reads Front and Back as the first and last events of the time range it reports.
    /// </summary>
    private readonly CircularBuffer<LoggingEvent> buffer;
    private static readonly IFluentLog Log = typeof(LogBufferReportProvider).PrepareLogger();

    private void HandleEvent(LoggingEvent loggingEvent)
    {
        // Adds at the back, the end that Prepare treats as the latest event.
        buffer.PushBack(loggingEvent);
    }

    private class ObservableLogAppender : AppenderSkeleton
    {
        private readonly ISubject<LoggingEvent> events = new Subject<LoggingEvent>();
        public IObservable<LoggingEvent> Events => events;

        protected override void Append(LoggingEvent loggingEvent)
        {
            events.OnNext(loggingEvent);
        }
    }

    /// <summary>
    /// As an iterator, nothing is written until the caller starts enumerating the result.
    /// </summary>
    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo outputDirectory)
    {
        Log.Debug("Copying log events");
        // With an empty buffer no file is created and the sequence ends with no items.
        if (!buffer.IsEmpty)
        {
            var earliestEvent = buffer.Front();
            var latestEvent = buffer.Back();
            var destinationFile = new FileInfo(Path.Combine(outputDirectory.FullName, "recentlogs.txt"));
            Log.Debug(() => $"[{destinationFile}] Copying log messages in range [{earliestEvent.TimeStamp}..{latestEvent.TimeStamp}], target file size {(destinationFile.Exists ? destinationFile.Length : 0)}");
            using (var stream = destinationFile.OpenWrite())
            using (var writer = new StreamWriter(stream))
            {
                // Messages are written in buffer order, front to back, one per line.
                foreach (var loggingEvent in buffer)
                {
                    writer.WriteLine(loggingEvent.RenderedMessage);
                }
            }

            // The item is yielded only after the writer and stream are disposed, so the file is
            // complete before a consumer reads it.
            yield return new ExceptionReportItem
            {
                Description = $"Last {buffer.Size} log messages from {earliestEvent.TimeStamp} to {latestEvent.TimeStamp}",
                Attachment = destinationFile
            };
        }
        else
        {
            Log.Debug("There are no recent logs messages to copy");
        }
    }
}
