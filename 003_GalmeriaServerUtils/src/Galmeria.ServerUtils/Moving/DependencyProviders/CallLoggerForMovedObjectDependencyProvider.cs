/*
 * Logs calls to an IMovedObjectDependencyProvider kept in __item0. Before
 * GetOrderedMovedObjectsWithDependencies runs, a debug line lists movedObjects and connection.
 * After it runs, a debug line gives the returned list and the time the inner call took. An
 * exception is logged as a warning and rethrown. The ordered list is returned just as __item0
 * produced it.
 */
#pragma warning disable 1591
using System;
using System.Diagnostics;
using System.Text;
using Prisarix.Common.Logging;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Prisarix.Collections.WriteProtected.Constant.List;
using Galmeria.Interceptors;
using LogLevel = Prisarix.Common.Logging.LogLevel;

namespace Galmeria.ServerUtils.Moving.DependencyProviders
{
    [System.Diagnostics.DebuggerStepThrough, InterceptorProxyClass]
    internal sealed class CallLoggerForMovedObjectDependencyProvider : IMovedObjectDependencyProvider
    {
        /// <summary>
        /// The constructor guards both arguments against null and then stores them; it does no
        /// other work.
        /// </summary>
        internal CallLoggerForMovedObjectDependencyProvider(
            Galmeria.ServerUtils.Moving.DependencyProviders.IMovedObjectDependencyProvider __value,
            Prisarix.Common.Logging.ILogger logger)
        {
            Guard.ThrowIf.Argument.IsNull(__value, nameof(__value));
            Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));

            _logger = logger;
            __item0 = __value;
        }

        public Prisarix.Collections.WriteProtected.Constant.List.ConstantList<Galmeria.ServerUtils.Moving.DependencyProviders.MovedObjectWithDependencies>
            GetOrderedMovedObjectsWithDependencies(
                Prisarix.Collections.WriteProtected.Constant.List.ConstantList<Galmeria.ModelsRepository.DataProvider.ProductInstanceOrFamilyId> movedObjects,
                Galmeria.ModelsRepository.Connection.IRepositoryReadAccess connection)
        {
            var __method_name =
                "Galmeria.ServerUtils.Moving.DependencyProviders.MovedObjectDependencyProvider.GetOrderedMovedObjectsWithDependencies";
            var __sb = new StringBuilder();
            // movedObjects is written through its own string form, so how much of the list appears
            // in the log depends on how ConstantList formats itself.
            __sb.Append(
                $"Prisarix.Collections.WriteProtected.Constant.List.ConstantList<Galmeria.ModelsRepository.DataProvider.ProductInstanceOrFamilyId> movedObjects = {movedObjects} ");
            __sb.Append($"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess connection = {connection} ");
            _logger.Debug("{MethodName} is called {Arguments}", __method_name, __sb.ToString());
            // Timing covers only the call to __item0: it starts after the arguments are logged and
            // stops before the result is logged.
            var __stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                var __ret = __item0.GetOrderedMovedObjectsWithDependencies(movedObjects, connection);
                __stopwatch.Stop();
                _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __method_name, __ret,
                    __stopwatch.ElapsedMilliseconds);
                return __ret;
            }
            catch (Exception __e)
            {
                // Logging at warning level and then using a bare throw leaves the exception and
                // its stack trace as the caller would see them without this wrapper.
                _logger.Warning("{MethodName} throws {@Exception}", __method_name, __e);
                throw;
            }
        }

        private readonly Prisarix.Common.Logging.ILogger _logger;

        private readonly Galmeria.ServerUtils.Moving.DependencyProviders.IMovedObjectDependencyProvider __item0;
    }
}
