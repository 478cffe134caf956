/*
 * Memory span that also exposes its log and its memory context.
 */
using System;
using System.Buffers;
using System.Linq.Expressions;
using TordaLor.Logging;

namespace LorraLia.Memory;

public interface IMemoryAccessor : IMemorySpan
{
    IFluentLog Log { get; }
    IMemoryContext Context { get; }
}
