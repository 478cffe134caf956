namespace TordaLor.Logging;

public static class FluentLogExtensions
{
    /// <summary>
    /// Child logger whose lines carry "name: value".
    /// </summary>
    public static IFluentLog WithProperty(this IFluentLog log, string name, object value)
    {
        return log.WithSuffix($"{name}: {value}");
    }
}
