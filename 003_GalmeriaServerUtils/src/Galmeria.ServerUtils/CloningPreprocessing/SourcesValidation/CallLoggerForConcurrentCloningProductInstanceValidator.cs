/*
 * Logs the members of a wrapped clone source validator, CanClone and the SourceDataTypeId getter,
 * while passing their results and exceptions through unchanged. Each call logs a Debug entry with
 * its arguments, forwards to the wrapped instance and measures the call with a stopwatch. It then
 * logs either the returned value with the elapsed milliseconds, or a warning with the exception
 * before rethrowing it.
 */
namespace Galmeria.ServerUtils.CloningPreprocessing.SourcesValidation;

using System.Diagnostics;
using System.Text;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.Products;
using Guard;
using Prisarix.Common.Logging;

/// <summary>
/// Журналирует вызовы проверки возможности клонирования <see cref="IProduct"/> как компонента
/// </summary>
[DebuggerStepThrough]
[InterceptorProxyClass()]
internal sealed class CallLoggerForConcurrentCloningProductInstanceValidator : IConcurrentCloneSourceValidator
{
    /// <summary>
    /// This is the validator every member forwards to; it is assigned once in the constructor.
    /// </summary>
    private readonly IConcurrentCloneSourceValidator __item0;
    private readonly ILogger _logger;

    internal CallLoggerForConcurrentCloningProductInstanceValidator(IConcurrentCloneSourceValidator __value, ILogger logger)
    {
        // Null dependencies are rejected here, so neither field can be null once the object
        // exists.
        ThrowIf.Argument.IsNull<IConcurrentCloneSourceValidator>(__value, nameof(__value));
        ThrowIf.Argument.IsNull<ILogger>(logger, nameof(logger));
        _logger = logger;
        __item0 = __value;
    }
    public bool CanClone(
        IReadOnlyProduct destinationProduct,
        ViewsCloningContext viewCloningContext,
        IReadOnlyRepositoryObject cloneSource,
        IRepositoryReadAccess connection,
        ICloneableObjectChecker cloneableObjectChecker,
        out string? errorDescription)
    {
        const string memberName = "Galmeria.ServerUtils.CloningPreprocessing.SourcesValidation.ConcurrentCloningProductInstanceValidator.CanClone";
        // Every argument is interpolated, using its ToString text or an empty string for null,
        // with a space after each. The text is built on every call, before the logger is invoked.
        var argumentsBuilder = new StringBuilder();
        argumentsBuilder.Append($"Galmeria.ModelsRepository.Products.IReadOnlyProduct destinationProduct = {destinationProduct} ");
        argumentsBuilder.Append($"Galmeria.ServerUtils.CloningPreprocessing.ViewsCloningContext viewCloningContext = {viewCloningContext} ");
        argumentsBuilder.Append($"Galmeria.ModelsRepository.Objects.IReadOnlyRepositoryObject cloneSource = {cloneSource} ");
        argumentsBuilder.Append($"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess connection = {connection} ");
        argumentsBuilder.Append($"Galmeria.ServerUtils.CloningPreprocessing.ICloneableObjectChecker cloneableObjectChecker = {cloneableObjectChecker} ");
        _logger.Debug("{MethodName} is called {Arguments}", memberName, argumentsBuilder.ToString());
        var stopwatch = Stopwatch.StartNew();

        try
        {
            // The out parameter is filled by the wrapped call and returned as is; its text never
            // appears in the log.
            var result = __item0.CanClone(destinationProduct, viewCloningContext, cloneSource, connection, cloneableObjectChecker, out errorDescription);
            stopwatch.Stop();
            // The stopwatch was stopped just before this line, so the logged time measures only
            // the wrapped call, not the preceding formatting.
            _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", memberName, result, stopwatch.ElapsedMilliseconds);
            return result;
        }
        catch (System.Exception exception)
        {
            // The warning includes the exception object, and the bare throw that follows keeps its
            // stack trace; no timing is logged here.
            _logger.Warning("{MethodName} throws {@Exception}", memberName, exception);
            throw;
        }
    }
    /// <summary>
    /// The property getter uses the same logging and timing pattern as CanClone.
    /// </summary>
    public DataTypeId SourceDataTypeId
    {
        get
        {
            const string memberName = "Galmeria.ServerUtils.CloningPreprocessing.SourcesValidation.ConcurrentCloningProductInstanceValidator.get_SourceDataTypeId";
            // With no arguments to record, the builder stays empty, so the call entry logs an
            // empty Arguments value.
            var argumentsBuilder = new StringBuilder();
            _logger.Debug("{MethodName} is called {Arguments}", memberName, argumentsBuilder.ToString());
            var stopwatch = Stopwatch.StartNew();

            try
            {
                // Each access reads the value again from the wrapped validator; nothing is cached
                // in this class.
                var result = __item0.SourceDataTypeId;
                stopwatch.Stop();
                _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", memberName, result, stopwatch.ElapsedMilliseconds);
                return result;
            }
            catch (System.Exception exception)
            {
                // A read that throws is logged and then rethrown unchanged.
                _logger.Warning("{MethodName} throws {@Exception}", memberName, exception);
                throw;
            }
        }
    }
}
