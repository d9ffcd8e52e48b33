/*
 * Wraps an IConcurrentAdditionalCloneDataForPredefinedFamilyProvider with call logging and passes
 * every value and exception through unchanged. Each member logs a debug entry line with its
 * formatted arguments and times only the inner call with a Stopwatch. It then logs the return
 * value with the elapsed milliseconds, or logs a warning and rethrows. The MethodName constants
 * name ConcurrentAdditionalCloneDataForBlanketObjectProvider, so log lines show that name rather
 * than this class's.
 */
using System;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ServerUtils.Cloning;
using Galmeria.ModelsRepository.Views;
using Galmeria.Interceptors;
using Prisarix.Common.Logging;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources;

[System.Diagnostics.DebuggerStepThrough]
[InterceptorProxyClass]
internal sealed class
    CallLoggerForConcurrentAdditionalCloneDataForBlanketObjectProvider : IConcurrentAdditionalCloneDataForPredefinedFamilyProvider
{
    /// <summary>
    /// The wrapped provider; both members forward to it with the same arguments.
    /// </summary>
    private readonly IConcurrentAdditionalCloneDataForPredefinedFamilyProvider __item0;
    private readonly ILogger _logger;

    internal CallLoggerForConcurrentAdditionalCloneDataForBlanketObjectProvider(IConcurrentAdditionalCloneDataForPredefinedFamilyProvider __value, ILogger logger)
    {
        // Both dependencies are checked before any field is set, so a null throws and no instance
        // is created.
        Guard.ThrowIf.Argument.IsNull(__value, nameof(__value));
        Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));
        _logger = logger;
        __item0 = __value;
    }

    public Type FamilyBaseType {
        get {
            const string MethodName = "Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources.ConcurrentAdditionalCloneDataForBlanketObjectProvider.get_FamilyBaseType";
            // The getter has no arguments, so the builder stays empty and the entry line logs an
            // empty Arguments value.
            var arguments = new System.Text.StringBuilder();
            _logger.Debug("{MethodName} is called {Arguments}", MethodName, arguments.ToString());
            // The stopwatch starts after the entry log and stops right after the inner call, so
            // the elapsed time leaves out logging.
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                var returnValue = __item0.FamilyBaseType;
                stopwatch.Stop();
                _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", MethodName, returnValue, stopwatch.ElapsedMilliseconds);
                return returnValue;
            }
            catch (Exception e)
            {
                // A failure logs no elapsed time; the @ operator asks the structured logger to
                // destructure the exception.
                _logger.Warning("{MethodName} throws {@Exception}", MethodName, e);
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }
        }
    }

    public AdditionalCloneData Provide(IReadOnlyPredefinedFamily family, TransformationMatrix transformBy, ViewsCloningContext viewsCloningContext, IRepositoryReadAccess connection) {
        const string MethodName = "Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources.ConcurrentAdditionalCloneDataForBlanketObjectProvider.Provide";
        var arguments = new System.Text.StringBuilder();
        // Arguments are turned into text with ToString and prefixed with their full type name.
        // This happens eagerly on every call, whatever the log level; a null argument shows as an
        // empty value.
        arguments.Append($"Galmeria.ModelsRepository.PredefinedFamilies.IReadOnlyPredefinedFamily family = {family} ");
        arguments.Append($"Prisarix.Common.ValueObjects.Common.TransformationMatrix? transformBy = {transformBy} ");
        arguments.Append($"Galmeria.ServerUtils.CloningPreprocessing.ViewsCloningContext viewsCloningContext = {viewsCloningContext} ");
        arguments.Append($"Galmeria.ModelsRepository.Connection.IRepositoryReadAccess connection = {connection} ");
        _logger.Debug("{MethodName} is called {Arguments}", MethodName, arguments.ToString());
        var stopwatch = System.Diagnostics.Stopwatch.StartNew();
        try
        {
            var returnValue = __item0.Provide(family, transformBy, viewsCloningContext, connection);
            stopwatch.Stop();
            _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", MethodName, returnValue, stopwatch.ElapsedMilliseconds);
            return returnValue;
        }
        catch (Exception e)
        {
            _logger.Warning("{MethodName} throws {@Exception}", MethodName, e);
            throw;
        }
    }
}
