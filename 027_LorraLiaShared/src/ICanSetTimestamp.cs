/*
 * Adds a setter to the CreatedAt timestamp of IHasTimestamp.
 */
using System;

namespace LorraLia.Shared;

public interface ICanSetTimestamp : IHasTimestamp
{
    new DateTime CreatedAt { get; set; }
}
