/*
 * Logs calls to another `IConcurrentJointElementToTraceInserter` and forwards them unchanged. It
 * wraps the two joint-element methods in the same pattern: it logs every argument at Debug level,
 * calls the wrapped instance and logs the result with the elapsed milliseconds. If the call
 * throws, it logs a Warning and rethrows. The only state is the wrapped instance and the logger,
 * both set once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.Geometry;
using Galmeria.Geometry.Axes;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Views;
using Galmeria.ParametricModeling;
using Prisarix.Common.Logging;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.Trace
{
    /// <summary>
    /// `DebuggerStepThrough` makes the debugger step over this forwarding code, so stepping into a
    /// call lands in the wrapped implementation.
    /// </summary>
    [DebuggerStepThrough]
    [InterceptorProxyClass]
    internal sealed class CallLoggerForConcurrentJointElementToTraceInserter : IConcurrentJointElementToTraceInserter
    {
        /// <summary>
        /// Does all the real work; every call and out value passes through to it untouched.
        /// </summary>
        private readonly IConcurrentJointElementToTraceInserter _decorated;
        private readonly ILogger _logger;

        internal CallLoggerForConcurrentJointElementToTraceInserter(
            IConcurrentJointElementToTraceInserter decorated, ILogger logger)
        {
            // Both dependencies are required, and a null throws before any field is assigned, so
            // no half-built logger can exist.
            Guard.ThrowIf.Argument.IsNull(decorated, nameof(decorated));
            Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));
            _logger = logger;
            _decorated = decorated;
        }

        public bool TryConnectTraceToConnectionPoint(
            IProduct workProduct,
            IProductView workView,
            TraceConnectionPointParameters victimTraceConnectionPointParameters,
            InsertedTraceWithUnappliedParameters insertedTraceParameters,
            TraceAxisKind traceAxisKind,
            Position3D insertedTraceAxisPosition,
            RepositoryWriteAccess writeAccess,
            bool canRotateInsertedTrace,
            HashSet<ModelId>? usedJointElements,
            out InsertedAxialJointElement insertedJointElement)
        {
            // A fixed string naming the wrapped implementation's method, so log entries read as
            // that method's calls rather than this class's.
            const string methodName =
                "Galmeria.ServerUtils.Trace.ConcurrentJointElementToTraceInserter.TryConnectTraceToConnectionPoint";

            // Each argument is rendered as "type name = value " through its `ToString`. A null
            // `usedJointElements` becomes an empty value, and a non-null set prints its type name
            // rather than its items.
            var arguments = new StringBuilder()
                .Append($"Galmeria.ModelsRepository.Products.IProduct workProduct = {workProduct} ")
                .Append($"Galmeria.ModelsRepository.Views.IProductView workView = {workView} ")
                .Append($"Galmeria.ModelsRepository.BasicData.TraceConnectionPointParameters victimTraceConnectionPointParameters = {victimTraceConnectionPointParameters} ")
                .Append($"Galmeria.ServerUtils.Trace.InsertedTraceWithUnappliedParameters insertedTraceParameters = {insertedTraceParameters} ")
                .Append($"Galmeria.ModelsRepository.BasicData.TraceAxisKind traceAxisKind = {traceAxisKind} ")
                .Append($"Prisarix.Common.ValueObjects.Common.Position3D insertedTraceAxisPosition = {insertedTraceAxisPosition} ")
                .Append($"Galmeria.ModelsRepository.Connection.RepositoryWriteAccess writeAccess = {writeAccess} ")
                .Append($"bool canRotateInsertedTrace = {canRotateInsertedTrace} ")
                .Append($"System.Collections.Generic.HashSet<Galmeria.ModelsRepository.DataProvider.ModelId>? usedJointElements = {usedJointElements} ")
                .ToString();

            // The entry is written before the call, so it appears even when the wrapped method
            // throws or never returns.
            _logger.Debug("{MethodName} is called {Arguments}", methodName, arguments);

            // The timer starts after the entry log, so the measured time covers only the wrapped
            // call.
            var stopwatch = Stopwatch.StartNew();
            try
            {
                // The out element is written directly by the wrapped method, so the caller
                // receives exactly what it produced.
                var result = _decorated.TryConnectTraceToConnectionPoint(
                    workProduct,
                    workView,
                    victimTraceConnectionPointParameters,
                    insertedTraceParameters,
                    traceAxisKind,
                    insertedTraceAxisPosition,
                    writeAccess,
                    canRotateInsertedTrace,
                    usedJointElements,
                    out insertedJointElement);

                // The timer is stopped before logging, so the logging cost is not counted. Elapsed
                // time is reported only on success.
                stopwatch.Stop();
                _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms",
                    methodName, result, stopwatch.ElapsedMilliseconds);
                return result;
            }
            catch (Exception exception)
            {
                // A failure is logged as a Warning with the exception but without a duration.
                _logger.Warning("{MethodName} throws {@Exception}", methodName, exception);
                // A bare `throw` rethrows the same exception with its original stack trace, so
                // callers see the wrapped method's failure unchanged.
                throw;
            }
        }

        /// <summary>
        /// Same log, time, forward and rethrow pattern as the method above, for the read-only query
        /// that returns a list of joint elements.
        /// </summary>
        public bool TryGetJointElementsForTraceToConnectionPoint(
            IRepositoryReadAccess readAccess,
            TraceConnectionPointParameters victimTraceConnectionPointParameters,
            IReadOnlyProductInstance insertedTrace,
            TraceAxisKind traceAxisKind,
            Position3D insertedTraceAxisPosition,
            bool fixedTraceOrientation,
            bool canJointElementLongerThanInsertedTrace,
            out IReadOnlyList<AxialJointElement> insertedJointElements)
        {
            const string methodName =
                "Galmeria.ServerUtils.Trace.ConcurrentJointElementToTraceInserter.TryGetJointElementsForTraceToConnectionPoint";

            // Only the seven input arguments are logged; the out list is not, since it has no
            // value before the call.
            var arguments = new StringBuilder()
                .Append($"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess readAccess = {readAccess} ")
                .Append($"Galmeria.ModelsRepository.BasicData.TraceConnectionPointParameters victimTraceConnectionPointParameters = {victimTraceConnectionPointParameters} ")
                .Append($"Galmeria.ModelsRepository.Products.IReadOnlyProductInstance insertedTrace = {insertedTrace} ")
                .Append($"Galmeria.ModelsRepository.BasicData.TraceAxisKind traceAxisKind = {traceAxisKind} ")
                .Append($"Prisarix.Common.ValueObjects.Common.Position3D insertedTraceAxisPosition = {insertedTraceAxisPosition} ")
                .Append($"bool fixedTraceOrientation = {fixedTraceOrientation} ")
                .Append($"bool canJointElementLongerThanInsertedTrace = {canJointElementLongerThanInsertedTrace} ")
                .ToString();

            _logger.Debug("{MethodName} is called {Arguments}", methodName, arguments);

            var stopwatch = Stopwatch.StartNew();
            try
            {
                var result = _decorated.TryGetJointElementsForTraceToConnectionPoint(
                    readAccess,
                    victimTraceConnectionPointParameters,
                    insertedTrace,
                    traceAxisKind,
                    insertedTraceAxisPosition,
                    fixedTraceOrientation,
                    canJointElementLongerThanInsertedTrace,
                    out insertedJointElements);

                stopwatch.Stop();
                _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms",
                    methodName, result, stopwatch.ElapsedMilliseconds);
                return result;
            }
            catch (Exception exception)
            {
                // As above, the exception is logged and rethrown, so a logged Warning never
                // swallows a failure.
                _logger.Warning("{MethodName} throws {@Exception}", methodName, exception);
                throw;
            }
        }
    }
}
