/*
 * Decorates an IFamilyCloningValidator with debug logging of each CanCloneFamily call. It logs the
 * arguments under a fixed method name and forwards the call unchanged to the wrapped validator. It
 * then logs the result and the elapsed milliseconds. An exception is logged as a warning and
 * rethrown.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Prisarix.Common.Guard;
using Prisarix.Common.Logging;
using System;
using System.Diagnostics;
using System.Text;

namespace Galmeria.ServerUtils.CloningPreprocessing.SourcesValidation
{
    [DebuggerStepThrough]
    [InterceptorProxyClass]
    internal sealed class CallLoggerForTemplateFamilyChecker : IFamilyCloningValidator
    {
        private readonly IFamilyCloningValidator _decorated;
        private readonly ILogger _logger;

        /// <summary>
        /// The wrapped validator and the logger are both required, and null for either throws.
        /// </summary>
        internal CallLoggerForTemplateFamilyChecker(
            IFamilyCloningValidator __value,
            ILogger logger)
        {
            ThrowIf.Argument.IsNull(__value);
            ThrowIf.Argument.IsNull(logger);
            _logger = logger;
            _decorated = __value;
        }
        public bool CanCloneFamily
        (
            IReadOnlyProduct destinationProduct,
            ViewsCloningContext viewCloningContext,
            IReadOnlyPredefinedFamily newFamily,
            IRepositoryReadAccess connection,
            ICloneableObjectChecker cloneableObjectChecker,
            out System.String errorDescription
        )
        {
            string _q_MethodName = "Galmeria.ServerUtils.CloningPreprocessing.SourcesValidation.TemplateFamilyChecker.CanCloneFamily";
            var _q_Arguments = new StringBuilder();
            // Each argument is rendered through string interpolation, so the logged text depends
            // on each object's ToString.
            _q_Arguments.Append($"Galmeria.ModelsRepository.Products.IReadOnlyProduct destinationProduct = {destinationProduct} ");
            _q_Arguments.Append($"Galmeria.ServerUtils.CloningPreprocessing.ViewsCloningContext viewCloningContext = {viewCloningContext} ");
            _q_Arguments.Append($"Galmeria.ModelsRepository.PredefinedFamilies.IReadOnlyPredefinedFamily newFamily = {newFamily} ");
            _q_Arguments.Append($"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess connection = {connection} ");
            _q_Arguments.Append($"Galmeria.ServerUtils.CloningPreprocessing.ICloneableObjectChecker cloneableObjectChecker = {cloneableObjectChecker} ");
            // The arguments are joined into one string and passed as a single structured-log
            // property.
            _logger.Debug("{MethodName} is called {Arguments}", _q_MethodName, _q_Arguments.ToString());
            var _q_Stopwatch = Stopwatch.StartNew();
            try
            {
                // The out errorDescription is passed straight through and is not logged.
                bool _q_Result = _decorated.CanCloneFamily(destinationProduct, viewCloningContext, newFamily, connection, cloneableObjectChecker, out errorDescription);
                _q_Stopwatch.Stop();
                // Elapsed time is logged only on a normal return, so a thrown call gets no timing
                // entry.
                _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", _q_MethodName, _q_Result, _q_Stopwatch.ElapsedMilliseconds);
                return _q_Result;
            }
            catch (Exception _q_Exc)
            {
                _logger.Warning("{MethodName} throws {@Exception}", _q_MethodName, _q_Exc);
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }
    }
}
