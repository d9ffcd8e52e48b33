/*
 * Logging wrapper for the table view profile product data provider. GetProducts,
 * AddIfContainsFamily and the FamilyFacadeType getter each log their call and arguments at Debug,
 * then forward to the wrapped object. Each logs the result with the elapsed milliseconds and, on
 * failure, logs a Warning and rethrows. The wrapped object is stored twice, once per interface
 * view, and each member uses the view that declares it.
 */
namespace Galmeria.ServerUtils.ProgramRepository.Products
{
    /// <summary>
    /// The debugger steps over these wrapper members and into the wrapped object's code.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::Galmeria.Interceptors.InterceptorProxyClassAttribute()]
    internal sealed class CallLoggerForConcurrentTableViewProfileProductDataProvider : global::Galmeria.ServerUtils.ProgramRepository.Products.IConcurrentSpecificStandardProductDataProvider
    {
        private readonly global::Galmeria.ModelsRepository.BasicData.IConcurrentProgramProductProvider _item0;
        private readonly global::Galmeria.ServerUtils.ProgramRepository.Products.IConcurrentSpecificStandardProductDataProvider _item1;
        private readonly global::Prisarix.Common.Logging.ILogger _logger;
        /// <summary>
        /// The Guard checks reject a null argument first. Construction then fails with
        /// InvalidCastException when __value lacks either interface.
        /// </summary>
        internal CallLoggerForConcurrentTableViewProfileProductDataProvider(object __value, global::Prisarix.Common.Logging.ILogger logger)
        {
            global::Guard.ThrowIf.Argument.IsNull(__value, nameof(__value));
            global::Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));
            this._logger = logger;
            this._item0 = (global::Galmeria.ModelsRepository.BasicData.IConcurrentProgramProductProvider)__value;
            this._item1 = (global::Galmeria.ServerUtils.ProgramRepository.Products.IConcurrentSpecificStandardProductDataProvider)__value;
        }

        public global::Prisarix.Collections.WriteProtected.Constant.List.ConstantList<global::Galmeria.ModelsRepository.BasicData.IProgramProductData> GetProducts()
        {
            // The method is logged as ConcurrentTableViewProfileProductDataProvider.GetProducts
            // rather than under this wrapper's type name.
            var methodName = "Galmeria.ServerUtils.ProgramRepository.Products.ConcurrentTableViewProfileProductDataProvider.GetProducts";
            var description = new global::System.Text.StringBuilder();
            global::Prisarix.Common.Logging.LoggerExtensions.Debug(this._logger, "{MethodName} is called {Arguments}", methodName, description.ToString());
            // The stopwatch starts after the entry log, so ElapsedTime covers only the forwarded
            // call.
            var stopwatch = global::System.Diagnostics.Stopwatch.StartNew();
            try
            {
                // GetProducts is served by the IConcurrentProgramProductProvider view.
                var returnValue = this._item0.GetProducts();
                stopwatch.Stop();
                global::Prisarix.Common.Logging.LoggerExtensions.Debug(this._logger, "{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, returnValue, stopwatch.ElapsedMilliseconds);
                return returnValue;
            }

            catch (global::System.Exception e)
            {
                global::Prisarix.Common.Logging.LoggerExtensions.Warning(this._logger, "{MethodName} throws {@Exception}", methodName, e);
                throw;
            }
        }

        public bool AddIfContainsFamily(global::Galmeria.ModelsRepository.Products.IReadOnlyProduct product)
        {
            var methodName = "Galmeria.ServerUtils.ProgramRepository.Products.ConcurrentTableViewProfileProductDataProvider.AddIfContainsFamily";
            var description = new global::System.Text.StringBuilder();
            // The interpolation formats a null product as no text, and this does not stop the call
            // from being forwarded.
            description.Append($"Galmeria.ModelsRepository.Products.IReadOnlyProduct product = {product} ");
            global::Prisarix.Common.Logging.LoggerExtensions.Debug(this._logger, "{MethodName} is called {Arguments}", methodName, description.ToString());
            var stopwatch = global::System.Diagnostics.Stopwatch.StartNew();
            try
            {
                // Whether the product is added is decided by the wrapped provider; the bool it
                // returns passes through unchanged.
                var returnValue = this._item1.AddIfContainsFamily(product);
                stopwatch.Stop();
                global::Prisarix.Common.Logging.LoggerExtensions.Debug(this._logger, "{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, returnValue, stopwatch.ElapsedMilliseconds);
                return returnValue;
            }

            catch (global::System.Exception e)
            {
                // Only logging happens here; the rethrow keeps the original exception and stack
                // trace.
                global::Prisarix.Common.Logging.LoggerExtensions.Warning(this._logger, "{MethodName} throws {@Exception}", methodName, e);
                throw;
            }
        }

        public global::System.Type FamilyFacadeType
        {
            get
            {
                var methodName = "Galmeria.ServerUtils.ProgramRepository.Products.ConcurrentTableViewProfileProductDataProvider.get_FamilyFacadeType";
                var description = new global::System.Text.StringBuilder();
                global::Prisarix.Common.Logging.LoggerExtensions.Debug(this._logger, "{MethodName} is called {Arguments}", methodName, description.ToString());
                var stopwatch = global::System.Diagnostics.Stopwatch.StartNew();
                try
                {
                    // The facade type comes from the specific-provider view, the same view used
                    // for AddIfContainsFamily.
                    var returnValue = this._item1.FamilyFacadeType;
                    stopwatch.Stop();
                    global::Prisarix.Common.Logging.LoggerExtensions.Debug(this._logger, "{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, returnValue, stopwatch.ElapsedMilliseconds);
                    return returnValue;
                }

                catch (global::System.Exception e)
                {
                    // Exceptions from the getter are logged and rethrown, not swallowed.
                    global::Prisarix.Common.Logging.LoggerExtensions.Warning(this._logger, "{MethodName} throws {@Exception}", methodName, e);
                    throw;
                }
            }
        }
    }
}
