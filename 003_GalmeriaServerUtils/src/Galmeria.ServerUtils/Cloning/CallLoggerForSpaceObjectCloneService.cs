/*
 * Wraps an ISpaceObjectCloneService so that each call is logged at debug level with its arguments
 * and elapsed time, and any exception is logged as a warning and rethrown unchanged. The
 * constructor rejects a null inner service or logger. Each method builds an argument string,
 * starts a stopwatch, forwards the call, then logs either the duration (with any return value) or
 * the failure. The proxy holds only two readonly references, so results and side effects are those
 * of the wrapped service.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Prisarix.Common.Guard;
using Prisarix.Common.Logging;

namespace Galmeria.ServerUtils.Cloning
{
    [DebuggerStepThrough]
    [InterceptorProxyClass]
    internal sealed class CallLoggerForSpaceObjectCloneService: ISpaceObjectCloneService
    {
        /// <summary>
        /// Wrapped service that every call is forwarded to; it is set once in the constructor and
        /// never replaced.
        /// </summary>
        readonly ISpaceObjectCloneService __item0;
        readonly ILogger _logger;

        internal CallLoggerForSpaceObjectCloneService(ISpaceObjectCloneService __value, ILogger logger)
        {
            // Both null checks run before any field is assigned, so a failed construction never
            // leaves a partly initialised proxy.
            Guard.ThrowIf.Argument.IsNull(__value, nameof(__value));
            Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));
            
            _logger = logger;
            
            __item0 = __value;
        }

        public void CloneObjects(RepositoryWriteAccess connection, CloningMultipleObjectsInfo cloningInfo)
        {
            // The logged name is the wrapped service's method, not this proxy's, so log entries
            // read as if the real service wrote them.
            const string __method_name = "Galmeria.ServerUtils.Cloning.SpaceObjectCloneService.CloneObjects";

            StringBuilder __arguments = new StringBuilder();
            // Arguments are rendered through string interpolation, which uses each object's
            // ToString; a null argument renders as empty text.
            __arguments.Append($"Galmeria.ModelsRepository.Connection.RepositoryWriteAccess {nameof(connection)} = {connection} ");
            __arguments.Append($"Galmeria.ModelsRepository.BasicData.CloningMultipleObjectsInfo {nameof(cloningInfo)} = {cloningInfo} ");
            _logger.Debug("{MethodName} is called {Arguments}", __method_name, __arguments.ToString());

            // Timing starts only after the argument string is built, so the logged duration covers
            // just the forwarded call.
            Stopwatch __watch = Stopwatch.StartNew();

            try
            {
                __item0.CloneObjects(connection, cloningInfo);
                __watch.Stop();

                _logger.Debug("{MethodName} returns for {ElapsedTime} ms", __method_name, __watch.ElapsedMilliseconds);
            }
            catch (Exception __exception)
            {
                _logger.Warning("{MethodName} throws {@Exception}", __method_name, __exception);

                // A bare throw rethrows the original exception with its stack trace, so callers
                // see the same failure they would get without the proxy.
                throw;
            }
        }
        public List<InstanceId> CloneAndGetObjects(RepositoryWriteAccess connection, CloningMultipleObjectsInfo cloningInfo)
        {
            const string __method_name = "Galmeria.ServerUtils.Cloning.SpaceObjectCloneService.CloneAndGetObjects";

            StringBuilder __arguments = new StringBuilder();
            __arguments.Append($"Galmeria.ModelsRepository.Connection.RepositoryWriteAccess {nameof(connection)} = {connection} ");
            __arguments.Append($"Galmeria.ModelsRepository.BasicData.CloningMultipleObjectsInfo {nameof(cloningInfo)} = {cloningInfo} ");
            _logger.Debug("{MethodName} is called {Arguments}", __method_name, __arguments.ToString());

            Stopwatch __watch = Stopwatch.StartNew();

            try
            {
                // The list from the wrapped service is returned as is; the instance logged is the
                // same instance the caller receives.
                List<InstanceId> __returnValue = __item0.CloneAndGetObjects(connection, cloningInfo);
                __watch.Stop();

                _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __method_name, __returnValue, __watch.ElapsedMilliseconds);
                return __returnValue;
            }
            catch (Exception __exception)
            {
                _logger.Warning("{MethodName} throws {@Exception}", __method_name, __exception);

                throw;
            }
        }
    }
}
