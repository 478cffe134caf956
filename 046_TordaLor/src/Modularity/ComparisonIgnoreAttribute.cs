using System;

namespace TordaLor.Modularity;

/// <summary>
/// Marks a member that the comparison service skips when it compares two objects.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class ComparisonIgnoreAttribute : Attribute
{
}
