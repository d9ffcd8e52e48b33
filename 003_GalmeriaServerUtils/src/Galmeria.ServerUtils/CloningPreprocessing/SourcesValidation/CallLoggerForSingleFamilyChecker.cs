/*
 * Logs every CanCloneFamily call of a wrapped family cloning validator and returns whatever that
 * validator returns. Each call logs its inputs at Debug level, forwards them and times the call.
 * It then logs the result and elapsed milliseconds. An exception is logged as a warning and
 * rethrown, so callers see the wrapped validator's own behavior.
 */
namespace Galmeria.ServerUtils.CloningPreprocessing.SourcesValidation;

using System.Diagnostics;
using System.Text;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Guard;
using Prisarix.Common.Logging;

/// <summary>
/// Журналирует вызовы проверки возможности добавления единственного семейства
/// </summary>
[DebuggerStepThrough]
[InterceptorProxyClass()]
internal sealed class CallLoggerForSingleFamilyChecker : IFamilyCloningValidator
{
    /// <summary>
    /// This is the target of every forwarded call, set once in the constructor.
    /// </summary>
    private readonly IFamilyCloningValidator __item0;
    private readonly ILogger _logger;

    internal CallLoggerForSingleFamilyChecker(IFamilyCloningValidator __value, ILogger logger)
    {
        // Validation runs before the fields are set, so a null validator or logger stops
        // construction.
        ThrowIf.Argument.IsNull<IFamilyCloningValidator>(__value, nameof(__value));
        ThrowIf.Argument.IsNull<ILogger>(logger, nameof(logger));
        _logger = logger;
        __item0 = __value;
    }
    public bool CanCloneFamily(
        IReadOnlyProduct destinationProduct,
        ViewsCloningContext viewCloningContext,
        IReadOnlyPredefinedFamily newFamily,
        IRepositoryReadAccess connection,
        ICloneableObjectChecker cloneableObjectChecker,
        out string errorDescription)
    {
        const string memberName = "Galmeria.ServerUtils.CloningPreprocessing.SourcesValidation.SingleFamilyChecker.CanCloneFamily";
        // Each argument appears as type, name and interpolated value, with null giving empty text.
        // The string is built on every call.
        var argumentsBuilder = new StringBuilder();
        argumentsBuilder.Append($"Galmeria.ModelsRepository.Products.IReadOnlyProduct destinationProduct = {destinationProduct} ");
        argumentsBuilder.Append($"Galmeria.ServerUtils.CloningPreprocessing.ViewsCloningContext viewCloningContext = {viewCloningContext} ");
        argumentsBuilder.Append($"Galmeria.ModelsRepository.PredefinedFamilies.IReadOnlyPredefinedFamily newFamily = {newFamily} ");
        argumentsBuilder.Append($"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess connection = {connection} ");
        argumentsBuilder.Append($"Galmeria.ServerUtils.CloningPreprocessing.ICloneableObjectChecker cloneableObjectChecker = {cloneableObjectChecker} ");
        _logger.Debug("{MethodName} is called {Arguments}", memberName, argumentsBuilder.ToString());
        var stopwatch = Stopwatch.StartNew();

        try
        {
            // The out message from the wrapped call is handed back as is and is not logged.
            var result = __item0.CanCloneFamily(destinationProduct, viewCloningContext, newFamily, connection, cloneableObjectChecker, out errorDescription);
            stopwatch.Stop();
            // Formatting happens before the stopwatch starts, so the logged time covers only the
            // wrapped call.
            _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", memberName, result, stopwatch.ElapsedMilliseconds);
            return result;
        }
        catch (System.Exception exception)
        {
            // The exception is logged and rethrown by a bare throw, keeping its stack trace; no
            // time is logged.
            _logger.Warning("{MethodName} throws {@Exception}", memberName, exception);
            throw;
        }
    }
}
