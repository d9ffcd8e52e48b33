namespace Prisarix.Common.Logging;

/// <summary>
/// Журнал программы. Шаблоны сообщений — шаблоны Serilog (<c>{MethodName}</c>, <c>{@Exception}</c>).
/// </summary>
public interface ILogger
{
    void Write(Serilog.Events.LogEventLevel level, string messageTemplate, params object?[] propertyValues);
}
