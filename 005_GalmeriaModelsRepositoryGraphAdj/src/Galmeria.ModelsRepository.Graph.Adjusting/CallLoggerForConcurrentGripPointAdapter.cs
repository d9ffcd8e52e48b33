/*
 * Wraps an IConcurrentGripPointAdapter so that each TryMoveGripPoint call is logged. The four
 * arguments are logged at debug level, then the call is forwarded. On a normal return the boolean
 * result and elapsed milliseconds are logged. On an exception a warning is logged and the
 * exception is rethrown unchanged. The target and logger are required constructor arguments stored
 * in read-only fields. The second partial declaration attaches the interface and the proxy and
 * debugger attributes.
 */
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Prisarix.Common.Logging;
using Prisarix.Common.ValueObjects.Common;
using System.Text;

#nullable disable

namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    internal sealed partial class CallLoggerForConcurrentGripPointAdapter
    {
        public bool TryMoveGripPoint(RepositoryWriteAccess writeAccess, FamilyId groupId, int gripNumber, SpaceVector shift)
        {
            const string MethodName = "Galmeria.ModelsRepository.Graph.Adjusting.ConcurrentGripPointAdapter.TryMoveGripPoint";

            var stringBuilder = new StringBuilder();

            stringBuilder.Append($"Galmeria.ModelsRepository.Connection.RepositoryWriteAccess {nameof(writeAccess)} = {writeAccess} ");
            stringBuilder.Append($"Galmeria.ModelsRepository.DataProvider.FamilyId {nameof(groupId)} = {groupId} ");
            // Each argument is formatted through string interpolation, so a SpaceVector appears as
            // whatever its ToString returns.
            stringBuilder.Append($"int {nameof(gripNumber)} = {gripNumber} ");
            stringBuilder.Append($"Prisarix.Common.ValueObjects.Common.SpaceVector {nameof(shift)} = {shift} ");

            _logger.Debug("{MethodName} is called {Arguments}", MethodName, stringBuilder.ToString());

            // The timer starts only after the argument logging, so the reported milliseconds cover
            // just the forwarded call.
            var stopWatch = System.Diagnostics.Stopwatch.StartNew();

            try
            {
                var returnValue = __value.TryMoveGripPoint(writeAccess, groupId, gripNumber, shift);

                stopWatch.Stop();

                _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", MethodName, returnValue, stopWatch.ElapsedMilliseconds);

                return returnValue;
            }
            catch (Exception exception)
            {
                // No elapsed time is logged on this path, and the return value is never produced,
                // because the exception is rethrown below.
                _logger.Warning("{MethodName} throws {@Exception}", MethodName, exception);

                throw;
            }
        }

        #region Constructors
        internal CallLoggerForConcurrentGripPointAdapter(IConcurrentGripPointAdapter __value, ILogger logger)
        {
            // The null checks run before the fields are assigned, so construction fails fast on a
            // missing target or logger.
            Guard.ThrowIf.Argument.IsNull(__value);
            Guard.ThrowIf.Argument.IsNull(logger);
            _logger = logger;
            this.__value = __value;
        }
        #endregion

        #region Private members
        private readonly IConcurrentGripPointAdapter __value;
        private readonly ILogger _logger;
        #endregion
    }
}

namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    [System.Diagnostics.DebuggerStepThrough]
    [InterceptorProxyClass]
    internal sealed partial class CallLoggerForConcurrentGripPointAdapter : IConcurrentGripPointAdapter
    {
    }
}
