/*
 * Compares two object graphs with CompareNetObjects using one shared config. Doubles and decimals
 * match within 0.01, at most 255 differences are collected, static fields and properties are
 * skipped, and members marked ComparisonIgnoreAttribute are ignored. Vector, matrix, quaternion,
 * plane and BigInteger types get dedicated SameTypeComparer entries. The plain overload reuses a
 * CompareLogic built once in the constructor, while the custom overload edits a deep copy of the
 * config. Both overloads log the operand types on failure and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
    private readonly CompareLogic settings;

    /// <summary>
    /// With DoublePrecision 0.01, 1.000 and 1.009 compare equal, while 1.00 and 1.02 differ.
    /// </summary>
    private readonly ComparisonConfig config = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = { typeof(ComparisonIgnoreAttribute) },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = new List<KellermanSoftware.CompareNetObjects.TypeComparers.BaseTypeComparer>
        {
            new SameTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new SameTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new SameTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new SameTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new SameTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new SameTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new SameTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new SameTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
        }
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        // Built once and shared by every call to the plain overload; the custom overload builds
        // its own CompareLogic.
        settings = new CompareLogic(config);
    }

    public ComparisonResult Compare(object? a, object? b)
    {
        try
        {
            return settings.Compare(a, b);
        }
        catch (Exception ex)
        {
            Log.Warn($"Failed to compare {a?.GetType().FullName ?? "<null>"} + {b?.GetType().FullName ?? "<null>"}, exception {ex.GetType().FullName}");
            // The rethrow keeps the original stack trace; the log adds only the type names of both
            // operands, with "<null>" for a null operand.
            throw;
        }
    }

    public ComparisonResult Compare(object? a, object? b, Action<ComparisonConfig> customComparer)
    {
        try
        {
            // Cloned on each call so the callback edits a private copy and the shared config
            // behind settings stays unchanged.
            var config = this.config.DeepClone();
            customComparer(config);
            var logic = new CompareLogic(config);
            return logic.Compare(a, b);
        }
        catch (Exception ex)
        {
            Log.Error($"Failed to compare custom {a?.GetType().FullName ?? "<null>"} + {b?.GetType().FullName ?? "<null>"}, exception {ex.GetType().FullName}");
            throw;
        }
    }
}
