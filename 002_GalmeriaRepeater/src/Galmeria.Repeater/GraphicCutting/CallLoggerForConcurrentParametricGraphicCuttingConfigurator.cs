/*
 * Wraps one object as a parametric graphic cutting configurator and forwards its single
 * TryConfigure call. It logs the arguments at debug level before the call, then the result and
 * elapsed milliseconds after it, or any exception at warning level before rethrowing it. The out
 * error value and the return value come straight from the wrapped object.
 */
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.BasicData;
using System.Diagnostics.CodeAnalysis;
using Galmeria.Repeater.GraphicCutting;
using Prisarix.Common.Logging;
using Prisarix.Common.Guard;
using System;
using System.Diagnostics;
using System.Text;

namespace Galmeria.Repeater.GraphicCutting
{
    [DebuggerStepThrough]
    [InterceptorProxyClass]
    internal sealed class CallLoggerForConcurrentParametricGraphicCuttingConfigurator :
        IConcurrentParametricGraphicCuttingConfigurator
    {
        private const string MethodName = "Galmeria.Repeater.GraphicCutting.ConcurrentParametricGraphicCuttingConfigurator.TryConfigure";

        private readonly IConcurrentGraphicCuttingConfigurator _graphicCuttingConfigurator;

        private readonly IConcurrentParametricGraphicCuttingConfigurator _parametricGraphicCuttingConfigurator;

        private readonly ILogger _logger;

        internal CallLoggerForConcurrentParametricGraphicCuttingConfigurator(object value, ILogger logger)
        {
            // A null object or logger throws here. A non-null object that lacks either interface
            // throws InvalidCastException in the casts below.
            ThrowIf.Argument.IsNull(value, nameof(value));
            ThrowIf.Argument.IsNull(logger, nameof(logger));

            _logger = logger;
            _graphicCuttingConfigurator = (IConcurrentGraphicCuttingConfigurator)value;
            _parametricGraphicCuttingConfigurator = (IConcurrentParametricGraphicCuttingConfigurator)value;
        }

        public bool TryConfigure(
            RepositoryWriteAccess access,
            IProductInstance graphicProductInstance,
            ProductPredefinedFamily<ILinearVolume> volumeFamily,
            [MaybeNullWhen(true)] out string error)
        {
            // Each argument is logged as its full type name, its name and its string form. A null
            // argument shows as empty text.
            var arguments = new StringBuilder();
            arguments.Append($"Galmeria.ModelsRepository.Connection.RepositoryWriteAccess access = {access} ");
            arguments.Append($"Galmeria.ModelsRepository.Products.IProductInstance graphicProductInstance = {graphicProductInstance} ");
            arguments.Append($"Galmeria.ModelsRepository.PredefinedFamilies.ProductPredefinedFamily<Galmeria.ModelsRepository.BasicData.ILinearVolume> volumeFamily = {volumeFamily} ");

            _logger.Debug("{MethodName} is called {Arguments}", MethodName, arguments.ToString());

            var stopwatch = Stopwatch.StartNew();

            try
            {
                var result = _graphicCuttingConfigurator.TryConfigure(access, graphicProductInstance, volumeFamily, out error);

                // Stopping before the log call keeps the logging cost out of the reported
                // milliseconds.
                stopwatch.Stop();
                _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", MethodName, result, stopwatch.ElapsedMilliseconds);

                return result;
            }
            catch (Exception exception)
            {
                // Only the exception is logged, not the elapsed time. The bare throw keeps the
                // original stack trace for callers.
                _logger.Warning("{MethodName} throws {@Exception}", MethodName, exception);

                throw;
            }
        }
    }
}
