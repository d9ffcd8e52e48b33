/*
 * Wraps an IConcurrentTraceMerger so that each TryStretchAndRemove call is logged and timed. Its
 * seven arguments are written at Debug before delegating, the boolean result and elapsed
 * milliseconds at Debug after, and any exception at Warning before rethrowing. The result returned
 * is exactly the wrapped merger's.
 */
using System;
using System.Diagnostics;
using System.Text;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Views;
using Guard;
using Prisarix.Common.Logging;

namespace Galmeria.ServerUtils.Trace.Merge;
[DebuggerStepThrough]
[InterceptorProxyClass]
internal sealed class CallLoggerForConcurrentTraceMerger : IConcurrentTraceMerger
{
    internal CallLoggerForConcurrentTraceMerger(IConcurrentTraceMerger __value, ILogger logger)
    {
        ThrowIf.Argument.IsNull(__value);
        ThrowIf.Argument.IsNull(logger);
        _logger = logger;
        __item0 = __value;
    }
    /// <summary>
    /// Unlike the void wrappers, this one captures the return value so it can appear in the
    /// completion log line before being handed back. A false result is logged the same way as true,
    /// at Debug, not as a failure.
    /// </summary>
    public bool TryStretchAndRemove(IProduct workProduct, IProductView workView, ConnectionForJointElement connectionPointToStretch, TraceInstanceDescription traceToRemoveDescription, TraceForMerge traceToStretch, TraceForMerge traceToRemove, RepositoryWriteAccess writeAccess)
    {
        const string __METHOD_NAME = "Galmeria.ServerUtils.Trace.Merge.ConcurrentTraceMerger.TryStretchAndRemove";
        var __arguments = new StringBuilder();
        __arguments.Append($"Galmeria.ModelsRepository.Products.IProduct workProduct = {(workProduct)} ");
        __arguments.Append($"Galmeria.ModelsRepository.Views.IProductView workView = {(workView)} ");
        __arguments.Append($"Galmeria.ModelsRepository.BasicData.ConnectionForJointElement connectionPointToStretch = {(connectionPointToStretch)} ");
        __arguments.Append($"Galmeria.ModelsRepository.BasicData.TraceInstanceDescription traceToRemoveDescription = {(traceToRemoveDescription)} ");
        __arguments.Append($"Galmeria.ServerUtils.Trace.Merge.TraceForMerge traceToStretch = {(traceToStretch)} ");
        __arguments.Append($"Galmeria.ServerUtils.Trace.Merge.TraceForMerge traceToRemove = {(traceToRemove)} ");
        __arguments.Append($"Galmeria.ModelsRepository.Connection.RepositoryWriteAccess writeAccess = {(writeAccess)} ");
        // Each argument is rendered with its ToString, so the log shows whatever those types
        // print; the values themselves are passed to the merger in the same order.
        _logger.Debug("{MethodName} is called {Arguments}", __METHOD_NAME, __arguments.ToString());
        Stopwatch stopwatch = Stopwatch.StartNew();
        try
        {
            bool __returnValue = __item0.TryStretchAndRemove(workProduct, workView, connectionPointToStretch, traceToRemoveDescription, traceToStretch, traceToRemove, writeAccess);
            stopwatch.Stop();
            _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __METHOD_NAME, __returnValue, stopwatch.ElapsedMilliseconds);
            return __returnValue;
        }
        catch (Exception exception)
        {
            // The exception is passed to the log as a template argument and then rethrown with
            // plain throw, so callers see the original stack trace and no timing is logged for
            // failed calls.
            _logger.Warning("{MethodName} throws {@Exception}", __METHOD_NAME, exception);
            throw;
        }
    }
    private readonly IConcurrentTraceMerger __item0;
    private readonly ILogger _logger;
}
