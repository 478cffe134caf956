namespace TordaLor.Logging;

/// <summary>
/// Severity of a log line, from the most verbose to the most severe.
/// </summary>
/// <remarks>
/// Callers name the levels in three spellings (Info/Warn, Information/Warning/Critical and the
/// upper-case log4net names); the aliases share the value of the level they stand for.
/// </remarks>
public enum FluentLogLevel
{
    Trace = 0,
    Debug = 1,
    Info = 2,
    Warn = 3,
    Error = 4,
    Fatal = 5,

    Information = Info,
    Warning = Warn,
    Critical = Fatal,

    TRACE = Trace,
    DEBUG = Debug,
    INFO = Info,
    WARN = Warn,
    ERROR = Error,
    FATAL = Fatal,
}
