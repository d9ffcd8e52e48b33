/*
 * Level shortcuts over ILogger: Debug and Warning pass the template and values unchanged to Write
 * with the matching Serilog level.
 */
using Serilog.Events;

namespace Prisarix.Common.Logging;

public static class LoggerExtensions
{
    public static void Debug(this ILogger logger, string messageTemplate, params object?[] propertyValues) =>
        logger.Write(LogEventLevel.Debug, messageTemplate, propertyValues);

    public static void Warning(this ILogger logger, string messageTemplate, params object?[] propertyValues) =>
        logger.Write(LogEventLevel.Warning, messageTemplate, propertyValues);
}
