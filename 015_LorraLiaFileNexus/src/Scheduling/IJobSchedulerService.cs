/*
 * Contract for running jobs, passed as expression trees, after a given delay, and for exposing the
 * Hangfire job storage and an associated file.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using Hangfire;

namespace LorraLia.FileNexus.Scheduling;

public interface IJobSchedulerService
{
    FileInfo StorageFile { get; }

    JobStorage Storage { get; }

    void Schedule(Expression<Action> jobExpression, TimeSpan delay);
    
    void Schedule<T>(Expression<Action<T>> jobExpression, TimeSpan delay);
}
