/*
 * Puts call logging in front of a template program product loader typed as
 * IConcurrentRepositoryLoader. For LoadData and the RepositoryName getter it logs the name and
 * arguments at Debug, forwards the call under a stopwatch, and logs the result with the elapsed
 * milliseconds at Debug. If the call fails, it logs a Warning and then rethrows.
 */
#nullable enable
#pragma warning disable
namespace Galmeria.ServerUtils.ProgramRepository.Products
{
    /// <summary>
    /// The debugger steps over these wrapper members and into the wrapped loader.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::Galmeria.Interceptors.InterceptorProxyClassAttribute()]
    internal sealed class CallLoggerForConcurrentTemplateProgramProductLoader : global::Galmeria.ServerUtils.ProgramRepository.Families.IConcurrentRepositoryLoader
    {
        private readonly global::Galmeria.ServerUtils.ProgramRepository.Families.IConcurrentRepositoryLoader _item0;
        private readonly global::Prisarix.Common.Logging.ILogger _logger;
        /// <summary>
        /// Null arguments are rejected by the Guard checks. The loader needs no cast because it is
        /// passed in by its interface type.
        /// </summary>
        internal CallLoggerForConcurrentTemplateProgramProductLoader(global::Galmeria.ServerUtils.ProgramRepository.Families.IConcurrentRepositoryLoader __value, global::Prisarix.Common.Logging.ILogger logger)
        {
            global::Guard.ThrowIf.Argument.IsNull(__value, nameof(__value));
            global::Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));
            this._logger = logger;
            this._item0 = __value;
        }

        public global::Galmeria.ServerUtils.ProgramRepository.Families.LoadedData LoadData(string repositoryPath)
        {
            var methodName = "Galmeria.ServerUtils.ProgramRepository.Products.ConcurrentTemplateProgramProductLoader.LoadData";
            var description = new global::System.Text.StringBuilder();
            // The repository path is written into the arguments text. A null path is formatted
            // without throwing and forwarded unchanged.
            description.Append($"string repositoryPath = {repositoryPath} ");
            global::Prisarix.Common.Logging.LoggerExtensions.Debug(this._logger, "{MethodName} is called {Arguments}", methodName, description.ToString());
            var stopwatch = global::System.Diagnostics.Stopwatch.StartNew();
            try
            {
                // Loading itself happens in the wrapped loader; only its duration and result are
                // recorded here.
                var returnValue = this._item0.LoadData(repositoryPath);
                stopwatch.Stop();
                global::Prisarix.Common.Logging.LoggerExtensions.Debug(this._logger, "{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, returnValue, stopwatch.ElapsedMilliseconds);
                return returnValue;
            }

            catch (global::System.Exception e)
            {
                // The Warning is logged first, then 'throw;' passes the original exception on to
                // the caller.
                global::Prisarix.Common.Logging.LoggerExtensions.Warning(this._logger, "{MethodName} throws {@Exception}", methodName, e);
                throw;
            }
        }

        public string RepositoryName
        {
            get
            {
                // Property access is logged under get_RepositoryName with no arguments to
                // describe.
                var methodName = "Galmeria.ServerUtils.ProgramRepository.Products.ConcurrentTemplateProgramProductLoader.get_RepositoryName";
                var description = new global::System.Text.StringBuilder();
                global::Prisarix.Common.Logging.LoggerExtensions.Debug(this._logger, "{MethodName} is called {Arguments}", methodName, description.ToString());
                var stopwatch = global::System.Diagnostics.Stopwatch.StartNew();
                try
                {
                    var returnValue = this._item0.RepositoryName;
                    stopwatch.Stop();
                    // The name is logged with the elapsed time and returned unchanged.
                    global::Prisarix.Common.Logging.LoggerExtensions.Debug(this._logger, "{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, returnValue, stopwatch.ElapsedMilliseconds);
                    return returnValue;
                }

                catch (global::System.Exception e)
                {
                    global::Prisarix.Common.Logging.LoggerExtensions.Warning(this._logger, "{MethodName} throws {@Exception}", methodName, e);
                    throw;
                }
            }
        }
    }
}
