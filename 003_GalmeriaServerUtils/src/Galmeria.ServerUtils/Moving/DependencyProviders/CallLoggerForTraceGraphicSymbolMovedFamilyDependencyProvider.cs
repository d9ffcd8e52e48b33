/*
 * Logging wrapper around another ISpecificMovedFamilyDependencyProvider. Each member logs its call
 * and arguments at Debug level, then forwards to the wrapped instance while a stopwatch measures
 * the call. On success it logs the result and the elapsed milliseconds at Debug level. On failure
 * it logs the exception at Warning level and rethrows it unchanged. The only state is the wrapped
 * provider and the logger, both set in the constructor.
 */
using System;
using System.Diagnostics;
using System.Text;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Common.InternationalSystemOfUnits;
using Prisarix.Common.Logging;

namespace Galmeria.ServerUtils.Moving.DependencyProviders
{
    [DebuggerStepThrough]
    [InterceptorProxyClass]
    sealed class CallLoggerForTraceGraphicSymbolMovedFamilyDependencyProvider : ISpecificMovedFamilyDependencyProvider
    {
        /// <summary>
        /// The provider whose results are returned. This class adds only logging around it.
        /// </summary>
        readonly ISpecificMovedFamilyDependencyProvider __item0;
        readonly ILogger _logger;
        public MovedObjectWithDependencies GetMovedFamilyDependencies(IReadOnlyPredefinedFamily family, ConstantList<ProductInstanceOrFamilyId> movedObjects, IRepositoryReadAccess connection)
        {
            // The logged name points at the wrapped provider type, so entries read as calls to
            // that provider.
            const string MethodName = "Galmeria.ServerUtils.Moving.DependencyProviders.TraceGraphicSymbolMovedFamilyDependencyProvider.GetMovedFamilyDependencies";
            var arguments = new StringBuilder();
            arguments.Append($"Galmeria.ModelsRepository.PredefinedFamilies.IReadOnlyPredefinedFamily family = {family} ");
            arguments.Append($"Prisarix.Collections.WriteProtected.Constant.List.ConstantList<Galmeria.ModelsRepository.DataProvider.ProductInstanceOrFamilyId> movedObjects = {movedObjects} ");
            // Arguments are written through string interpolation, so their ToString output goes
            // into a single Debug entry.
            arguments.Append($"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess connection = {connection} ");
            _logger.Debug<string, string>("{MethodName} is called {Arguments}", MethodName, arguments.ToString());
            var stopwatch = Stopwatch.StartNew();
            try
            {
                var returnValue = __item0.GetMovedFamilyDependencies(family, movedObjects, connection);
                stopwatch.Stop();
                _logger.Debug<string, MovedObjectWithDependencies, long>("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", MethodName, returnValue, stopwatch.ElapsedMilliseconds);
                return returnValue;
            }
            catch (Exception ex)
            {
                // The exception is logged as a structured object, and then the bare throw rethrows
                // it with its original stack trace.
                _logger.Warning<string, Exception>("{MethodName} throws {@Exception}", MethodName, ex);
                throw;
            }
        }

        public System.Type FamilyType
        {
            get
            {
                const string MethodName = "Galmeria.ServerUtils.Moving.DependencyProviders.TraceGraphicSymbolMovedFamilyDependencyProvider.get_FamilyType";
                // No arguments exist for a getter, so an empty builder keeps the message template
                // the same as the method's.
                var arguments = new StringBuilder();
                _logger.Debug<string, string>("{MethodName} is called {Arguments}", MethodName, arguments.ToString());
                var stopwatch = Stopwatch.StartNew();
                try
                {
                    var returnValue = __item0.FamilyType;
                    stopwatch.Stop();
                    _logger.Debug<string, System.Type, long>("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", MethodName, returnValue, stopwatch.ElapsedMilliseconds);
                    return returnValue;
                }
                catch (Exception ex)
                {
                    _logger.Warning<string, Exception>("{MethodName} throws {@Exception}", MethodName, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Rejects a null wrapped provider or logger, so every member can forward and log without
        /// null checks.
        /// </summary>
        internal CallLoggerForTraceGraphicSymbolMovedFamilyDependencyProvider(ISpecificMovedFamilyDependencyProvider @__value, ILogger logger)
        {
            Guard.ThrowIf.Argument.IsNull(@__value, "__value");
            Guard.ThrowIf.Argument.IsNull(logger, "logger");
            _logger = logger;
            this.__item0 = @__value;
        }
    }
}
