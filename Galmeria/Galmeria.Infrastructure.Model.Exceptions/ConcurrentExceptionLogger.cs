/*
 * Logs exceptions that have no caller to rethrow to as warnings instead of letting them escape.
 * One instance is shared across the application lifetime scope, and a null exception throws.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Prisarix.Common.Logging;

namespace Galmeria.Infrastructure.Model.Exceptions;

[InstancePerMatchingLifetimeScope(typeof(IApplicationLifetimeTag))]
internal sealed class ConcurrentExceptionLogger : IConcurrentExceptionLogger
{
    private readonly ILogger _logger;

    public ConcurrentExceptionLogger(ILogger logger)
    {
        Guard.ThrowIf.Argument.IsNull(logger);
        _logger = logger;
    }

    public void Post(Exception exception)
    {
        Guard.ThrowIf.Argument.IsNull(exception);
        _logger.Warning("Unhandled exception {@Exception}", exception);
    }
}
