/*
 * Logs calls to another ISpecificMovedFamilyDependencyProvider and passes them through unchanged.
 * The constructor keeps the inner provider, given as __value, in __item0 together with the logger.
 * Each member writes a debug line with its arguments, then calls __item0 and times only that call
 * with a Stopwatch. It then writes a second debug line with the result and the elapsed
 * milliseconds. A failing inner call is logged as a warning and rethrown, so callers get what
 * __item0 alone would give them.
 */
#pragma warning disable 1591
using System;
using System.Diagnostics;
using System.Text;
using Prisarix.Common.Logging;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Collections.WriteProtected.Constant.List;
using Galmeria.Interceptors;
using LogLevel = Prisarix.Common.Logging.LogLevel;

namespace Galmeria.ServerUtils.Moving.DependencyProviders
{
    /// <summary>
    /// DebuggerStepThrough makes the debugger step over these members, so stepping into a call goes
    /// on into the wrapped provider.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough, InterceptorProxyClass]
    internal sealed class CallLoggerForElementGraphicSymbolMovedFamilyDependencyProvider :
        ISpecificMovedFamilyDependencyProvider
    {
        internal CallLoggerForElementGraphicSymbolMovedFamilyDependencyProvider(
            ISpecificMovedFamilyDependencyProvider __value, ILogger logger)
        {
            // Both checks run before any field is set, so a null provider or logger fails at
            // construction rather than at the first logged call.
            Guard.ThrowIf.Argument.IsNull(__value, nameof(__value));
            Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));

            _logger = logger;
            __item0 = __value;
        }

        public Galmeria.ServerUtils.Moving.DependencyProviders.MovedObjectWithDependencies GetMovedFamilyDependencies(
            Galmeria.ModelsRepository.PredefinedFamilies.IReadOnlyPredefinedFamily family,
            Prisarix.Collections.WriteProtected.Constant.List.ConstantList<Galmeria.ModelsRepository.DataProvider.ProductInstanceOrFamilyId> movedObjects,
            Galmeria.ModelsRepository.Connection.IRepositoryReadAccess connection)
        {
            // The logged name is fixed text naming
            // ElementGraphicSymbolMovedFamilyDependencyProvider rather than this class.
            var __method_name =
                "Galmeria.ServerUtils.Moving.DependencyProviders.ElementGraphicSymbolMovedFamilyDependencyProvider.GetMovedFamilyDependencies";
            var __sb = new StringBuilder();
            // Arguments are formatted by string interpolation, so a null value prints as empty.
            // The string is built even when debug output is off.
            __sb.Append(
                $"Galmeria.ModelsRepository.PredefinedFamilies.IReadOnlyPredefinedFamily family = {family} ");
            __sb.Append(
                $"Prisarix.Collections.WriteProtected.Constant.List.ConstantList<Galmeria.ModelsRepository.DataProvider.ProductInstanceOrFamilyId> movedObjects = {movedObjects} ");
            __sb.Append($"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess connection = {connection} ");
            _logger.Debug("{MethodName} is called {Arguments}", __method_name, __sb.ToString());
            // Timing starts after the argument string is built and stops before the result is
            // logged, so ElapsedTime covers only the inner call.
            var __stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                var __ret = __item0.GetMovedFamilyDependencies(family, movedObjects, connection);
                __stopwatch.Stop();
                _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __method_name, __ret,
                    __stopwatch.ElapsedMilliseconds);
                return __ret;
            }
            catch (Exception __e)
            {
                _logger.Warning("{MethodName} throws {@Exception}", __method_name, __e);
                // A bare throw rethrows the same exception with its original stack trace, after
                // the warning has recorded it.
                throw;
            }
        }

        public System.Type FamilyType
        {
            get
            {
                var __method_name =
                    "Galmeria.ServerUtils.Moving.DependencyProviders.ElementGraphicSymbolMovedFamilyDependencyProvider.get_FamilyType";
                var __sb = new StringBuilder();
                // FamilyType takes no arguments, so the builder stays empty and the Arguments slot
                // is logged as an empty string.
                _logger.Debug("{MethodName} is called {Arguments}", __method_name, __sb.ToString());
                var __stopwatch = System.Diagnostics.Stopwatch.StartNew();
                try
                {
                    var __ret = __item0.FamilyType;
                    __stopwatch.Stop();
                    _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __method_name, __ret,
                        __stopwatch.ElapsedMilliseconds);
                    return __ret;
                }
                catch (Exception __e)
                {
                    _logger.Warning("{MethodName} throws {@Exception}", __method_name, __e);
                    throw;
                }
            }
        }

        private readonly Prisarix.Common.Logging.ILogger _logger;
        private readonly Galmeria.ServerUtils.Moving.DependencyProviders.ISpecificMovedFamilyDependencyProvider __item0;
    }
}
