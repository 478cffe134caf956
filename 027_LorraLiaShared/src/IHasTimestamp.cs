/*
 * Exposes a read-only creation time for an object.
 */
using System;

namespace LorraLia.Shared;

public interface IHasTimestamp
{
    DateTime CreatedAt { get; }
}
