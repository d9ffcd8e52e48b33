/*
 * Adapter that hands every ILogger write straight to a Serilog logger; a null logger is rejected
 * in the constructor, so Write always has a target.
 */
using Serilog.Events;

namespace Prisarix.Common.Logging;

/// <summary>
/// <see cref="ILogger"/>, передающий записи в Serilog.
/// </summary>
public sealed class SerilogLogger : ILogger
{
    private readonly Serilog.ILogger _logger;

    public SerilogLogger(Serilog.ILogger logger)
    {
        Guard.ThrowIf.Argument.IsNull(logger);
        _logger = logger;
    }

    public void Write(LogEventLevel level, string messageTemplate, params object?[] propertyValues) =>
        _logger.Write(level, messageTemplate, propertyValues);
}
