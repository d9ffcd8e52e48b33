/*
 * Wraps one object that implements the mesh cutting configurator and forwards both TryConfigure
 * overloads to it, logging around each forwarded call. For every call it writes a debug entry with
 * each argument's type-qualified name and string form. It then times the inner call with a
 * stopwatch and logs the result with the elapsed milliseconds, or logs the exception as a warning
 * and rethrows it. The out error value and the return value come straight from the wrapped object.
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
    internal sealed class CallLoggerForConcurrentMeshCuttingConfigurator : IConcurrentMeshCuttingConfigurator
    {
        /// <summary>
        /// Both overloads log under this one name, so their entries are told apart by the argument
        /// names logged with them.
        /// </summary>
        private const string MethodName = "Galmeria.Repeater.GraphicCutting.ConcurrentMeshCuttingConfigurator.TryConfigure";

        private readonly IConcurrentGraphicCuttingConfigurator _graphicCuttingConfigurator;

        private readonly IConcurrentMeshCuttingConfigurator _meshCuttingConfigurator;

        private readonly ILogger _logger;

        /// <summary>
        /// A null value or logger throws before any field is set.
        /// </summary>
        internal CallLoggerForConcurrentMeshCuttingConfigurator(object value, ILogger logger)
        {
            ThrowIf.Argument.IsNull(value, nameof(value));
            ThrowIf.Argument.IsNull(logger, nameof(logger));

            _logger = logger;
            // Both casts run on the same object, so it must implement both interfaces. An object
            // implementing neither throws InvalidCastException on this line, and one implementing
            // only the graphic interface throws on the next.
            _graphicCuttingConfigurator = (IConcurrentGraphicCuttingConfigurator)value;
            _meshCuttingConfigurator = (IConcurrentMeshCuttingConfigurator)value;
        }

        public bool TryConfigure(
            RepositoryWriteAccess access,
            IProductInstance graphicProductInstance,
            ProductPredefinedFamily<ILinearVolume> volumeFamily,
            [MaybeNullWhen(true)] out string error)
        {
            // Each argument is appended as its full type name, its name and its ToString result,
            // followed by a space. A null argument interpolates as an empty string.
            var arguments = new StringBuilder();
            arguments.Append($"Galmeria.ModelsRepository.Connection.RepositoryWriteAccess access = {access} ");
            arguments.Append($"Galmeria.ModelsRepository.Products.IProductInstance graphicProductInstance = {graphicProductInstance} ");
            arguments.Append($"Galmeria.ModelsRepository.PredefinedFamilies.ProductPredefinedFamily<Galmeria.ModelsRepository.BasicData.ILinearVolume> volumeFamily = {volumeFamily} ");

            _logger.Debug("{MethodName} is called {Arguments}", MethodName, arguments.ToString());

            var stopwatch = Stopwatch.StartNew();

            try
            {
                var result = _graphicCuttingConfigurator.TryConfigure(access, graphicProductInstance, volumeFamily, out error);

                // The stopwatch is stopped before logging, so the logged time covers only the
                // inner call. Time is logged only when the call returns.
                stopwatch.Stop();
                _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", MethodName, result, stopwatch.ElapsedMilliseconds);

                return result;
            }
            catch (Exception exception)
            {
                // A failure is logged without elapsed time. The bare throw rethrows the same
                // exception with its original stack trace.
                _logger.Warning("{MethodName} throws {@Exception}", MethodName, exception);

                throw;
            }
        }

        /// <summary>
        /// Same logging pattern as above, but forwarding to the mesh overload, which takes no write
        /// access.
        /// </summary>
        public bool TryConfigure(
            IProductInstance graphicProductInstance,
            ProductPredefinedFamily<IAxis> axisFamily,
            ProductPredefinedFamily<IRepeatAlongAxisParameters> repeatParamsFamily,
            [MaybeNullWhen(true)] out string error)
        {
            var arguments = new StringBuilder();
            arguments.Append($"Galmeria.ModelsRepository.Products.IProductInstance graphicProductInstance = {graphicProductInstance} ");
            arguments.Append($"Galmeria.ModelsRepository.PredefinedFamilies.ProductPredefinedFamily<Galmeria.ModelsRepository.BasicData.IAxis> axisFamily = {axisFamily} ");
            arguments.Append($"Galmeria.ModelsRepository.PredefinedFamilies.ProductPredefinedFamily<Galmeria.ModelsRepository.BasicData.IRepeatAlongAxisParameters> repeatParamsFamily = {repeatParamsFamily} ");

            _logger.Debug("{MethodName} is called {Arguments}", MethodName, arguments.ToString());

            var stopwatch = Stopwatch.StartNew();

            try
            {
                var result = _meshCuttingConfigurator.TryConfigure(graphicProductInstance, axisFamily, repeatParamsFamily, out error);

                stopwatch.Stop();
                _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", MethodName, result, stopwatch.ElapsedMilliseconds);

                return result;
            }
            catch (Exception exception)
            {
                _logger.Warning("{MethodName} throws {@Exception}", MethodName, exception);

                throw;
            }
        }
    }
}
