using System;
using log4net;
using TordaLor.Logging;

namespace TordaLor.Scaffolding;

public static class TypeExtensions
{
    /// <summary>
    /// Logger for the type; the name defaults to the type's full name.
    /// </summary>
    public static IFluentLog PrepareLogger(this Type type, string loggerName = null)
    {
        var logger = string.IsNullOrEmpty(loggerName) ? LogManager.GetLogger(type) : LogManager.GetLogger(type.Assembly, loggerName);
        return new FluentLog(logger);
    }
}
