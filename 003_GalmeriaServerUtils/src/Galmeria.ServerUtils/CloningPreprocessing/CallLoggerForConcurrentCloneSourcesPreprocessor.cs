/*
 * Wraps another clone-sources preprocessor and logs each Preprocess call without changing its
 * result. The arguments are logged at debug level before the call is delegated, and the result and
 * elapsed milliseconds are logged after it returns. Any exception is logged as a warning and then
 * rethrown. Apart from the wrapped instance and the logger, the class holds no state.
 */
using System.Diagnostics;
using System.Text;
using Galmeria.Interceptors;
using Galmeria.ServerUtils.Cloning;
using Galmeria.ServerUtils.CloningPreprocessing.SourcesValidation;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Common.Logging;

namespace Galmeria.ServerUtils.CloningPreprocessing;

[DebuggerStepThrough]
[InterceptorProxyClass]
internal sealed class CallLoggerForConcurrentCloneSourcesPreprocessor : IConcurrentCloneSourcesPreprocessor
{
    private readonly IConcurrentCloneSourcesPreprocessor __item0;
    private readonly ILogger _logger;

    internal CallLoggerForConcurrentCloneSourcesPreprocessor(IConcurrentCloneSourcesPreprocessor __value, ILogger logger)
    {
        Guard.ThrowIf.Argument.IsNull(__value);
        Guard.ThrowIf.Argument.IsNull(logger);

        _logger = logger;
        __item0 = __value;
    }

    /// <inheritdoc cref="IConcurrentCloneSourcesPreprocessor.Preprocess"/>
    public ClonePreprocessingResult Preprocess(CloningMultipleObjectsData cloningData, IRepositoryReadAccess connection)
    {
        // The logged name is that of the wrapped implementation's method, not this proxy's, so log
        // entries point at the real implementation.
        const string _methodName_ = "Galmeria.ServerUtils.CloningPreprocessing.ConcurrentCloneSourcesPreprocessor.Preprocess";

        var _stringBuilder_ = new System.Text.StringBuilder();
        _stringBuilder_.Append($"Galmeria.ServerUtils.Cloning.CloningMultipleObjectsData cloningData = {cloningData} ");
        _stringBuilder_.Append($"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess connection = {connection} ");
        _logger.Debug("{MethodName} is called {Arguments}", _methodName_, _stringBuilder_.ToString());

        // The timer starts after the arguments are logged, so the reported time covers only the
        // inner call.
        var stopwatch = System.Diagnostics.Stopwatch.StartNew();
        try
        {
            var returnValue = __item0.Preprocess(cloningData, connection);
            stopwatch.Stop();
            _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", _methodName_, returnValue, stopwatch.ElapsedMilliseconds);
            return returnValue;
        }
        catch (Exception _exception_)
        {
            _logger.Warning("{MethodName} throws {@Exception}", _methodName_, _exception_);
            // A bare throw keeps the original stack trace, so callers see the inner exception
            // exactly as it was thrown.
            throw;
        }
    }
}
