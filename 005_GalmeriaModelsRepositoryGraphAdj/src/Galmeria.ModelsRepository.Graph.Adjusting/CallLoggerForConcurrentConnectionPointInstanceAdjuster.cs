/*
 * Wraps an IConcurrentConnectionPointInstanceAdjuster so that each TryAdjustConnection call is
 * logged. The arguments are logged at debug level before the call is forwarded. The result and
 * elapsed milliseconds are logged after a normal return, and any exception is logged at warning
 * level and then rethrown. The wrapped instance and the logger come in through the constructor,
 * must not be null, and are kept read-only. The out value victimInstanceId is filled directly by
 * the wrapped call. The second partial declaration adds the interface, marks the class as an
 * interceptor proxy and makes the debugger step over it.
 */
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Prisarix.Collections.WriteProtected.ReadOnly.List;
using Prisarix.Common.Logging;
using System.Text;

#nullable disable

namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    internal sealed partial class CallLoggerForConcurrentConnectionPointInstanceAdjuster
    {
        public bool TryAdjustConnection(RepositoryWriteAccess writeAccess, ProductInstanceId productInstanceId, ReadOnlyList<InstanceGrip> grips, out InstanceId victimInstanceId)
        {
            // The logged name uses the adjuster's class name without the CallLoggerFor prefix, so
            // log lines carry the wrapped method's name rather than this wrapper's.
            const string MethodName = "Galmeria.ModelsRepository.Graph.Adjusting.ConcurrentConnectionPointInstanceAdjuster.TryAdjustConnection";

            var stringBuilder = new StringBuilder();

            stringBuilder.Append($"Galmeria.ModelsRepository.Connection.RepositoryWriteAccess {nameof(writeAccess)} = {writeAccess} ");
            stringBuilder.Append($"Galmeria.ModelsRepository.DataProvider.ProductInstanceId {nameof(productInstanceId)} = {productInstanceId} ");
            // For grips only a fixed description is written, so the list's elements never appear
            // in the log.
            stringBuilder.Append($"Prisarix.Collections.WriteProtected.ReadOnly.List.ReadOnlyList<Galmeria.ModelsRepository.BasicData.InstanceGrip> {nameof(grips)} = RefLike type without ToString() method ");

            // All arguments are joined into one string and passed as the single Arguments property
            // of the message.
            _logger.Debug("{MethodName} is called {Arguments}", MethodName, stringBuilder.ToString());

            // The timer starts after the arguments are formatted and logged, so that work is not
            // counted in the elapsed time.
            var stopWatch = System.Diagnostics.Stopwatch.StartNew();

            try
            {
                var returnValue = __value.TryAdjustConnection(writeAccess, productInstanceId, grips, out victimInstanceId);

                // The timer is stopped before the result is logged, so the logging call is
                // excluded from the time. On an exception no elapsed time is logged at all.
                stopWatch.Stop();

                _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", MethodName, returnValue, stopWatch.ElapsedMilliseconds);

                return returnValue;
            }
            catch (Exception exception)
            {
                _logger.Warning("{MethodName} throws {@Exception}", MethodName, exception);

                // A bare throw rethrows the same exception with its original stack trace, so
                // callers see exactly what the wrapped adjuster threw.
                throw;
            }
        }

        #region Constructors
        internal CallLoggerForConcurrentConnectionPointInstanceAdjuster(IConcurrentConnectionPointInstanceAdjuster __value, ILogger logger)
        {
            // Both checks run before any field is set, so a wrapper can never exist without a
            // target or a logger.
            Guard.ThrowIf.Argument.IsNull(__value);
            Guard.ThrowIf.Argument.IsNull(logger);
            _logger = logger;
            this.__value = __value;
        }
        #endregion

        #region Private members
        private readonly IConcurrentConnectionPointInstanceAdjuster __value;
        private readonly ILogger _logger;
        #endregion
    }
}

namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    [System.Diagnostics.DebuggerStepThrough]
    [InterceptorProxyClass]
    internal sealed partial class CallLoggerForConcurrentConnectionPointInstanceAdjuster : IConcurrentConnectionPointInstanceAdjuster
    {
    }
}
