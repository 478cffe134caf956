/*
 * Runs CompareNetObjects deep comparisons of two object graphs under one shared setup: doubles and
 * decimals count as equal within 0.01, at most 255 differences are collected, static members are
 * skipped, and members marked with ComparisonIgnoreAttribute are ignored. The two-argument
 * overload reuses the single CompareLogic built in the constructor. The three-argument overload
 * works on a deep copy of the shared settings, so a caller's changes reach no other call. Both
 * overloads log the failing objects and then rethrow the original exception.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ComparisonService : IComparisonService
{
    private readonly IConfigSerializer configSerializer;
    private readonly CompareLogic compareLogic;

    private readonly ComparisonConfig sharedConfig = new()
    {
        DoublePrecision = 0.01,
        MaxDifferences = 255,
        AttributesToIgnore = new List<Type>
        {
            typeof(ComparisonIgnoreAttribute)
        },
        CompareStaticFields = false,
        CompareStaticProperties = false,
        DecimalPrecision = 0.01m,
        CustomComparers = new List<BaseTypeComparer>
        {
            new GenericTypeComparer<Vector2>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<Vector3>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<Matrix3x2>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<Matrix4x4>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<Vector4>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<BigInteger>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<Quaternion>(RootComparerFactory.GetRootComparer()),
            new GenericTypeComparer<Plane>(RootComparerFactory.GetRootComparer()),
        }
    };

    public ComparisonService(IConfigSerializer configSerializer)
    {
        this.configSerializer = configSerializer;
        this.compareLogic = new CompareLogic(sharedConfig);
    }

    public ComparisonResult Compare(object sample, object report)
    {
        try
        {
            return compareLogic.Compare(sample, report);
        }
        catch (Exception)
        {
            // The line length is set to int.MaxValue so that the long serialized dumps below fit
            // on a single log line.
            var localLog = Log.WithMaxLineLength(int.MaxValue);
            // Logging has its own try block, so a failure while formatting or serializing either
            // object is logged on its own, and the bare throw below still rethrows the first
            // comparison exception.
            try
            {
                localLog.Warn($"Failed to compare <{sample.GetType()}>{sample} and <{report.GetType()}>{report}");
                localLog.Warn($"Sample dump: {configSerializer.Serialize(report)}");
                localLog.Warn($"Report dump: {configSerializer.Serialize(sample)}");
            }
            catch (Exception e)
            {
                localLog.Warn($"Failed while serializing config parameters", e);
            }

            throw;
        }
    }

    public ComparisonResult Compare(object sample, object report, Action<ComparisonConfig> preConfigAction)
    {
        try
        {
            // The deep clone keeps preConfigAction's edits, including changes to the nested ignore
            // and comparer lists, out of sharedConfig and out of the cached compareLogic.
            var instanceConfig = sharedConfig.DeepClone();
            
            preConfigAction(instanceConfig);
            
            // A new CompareLogic is built for each call because the cached one is bound to
            // sharedConfig.
            var logic = new CompareLogic(instanceConfig);
            return logic.Compare(sample, report);
        }
        catch (Exception ex)
        {
            Log.Error($"Failed to compare <{sample.GetType()}>{sample} and <{report.GetType()}>{report}", ex);
            throw;
        }
    }

    private static readonly IFluentLog Log = typeof(ComparisonService).PrepareLogger();
}
