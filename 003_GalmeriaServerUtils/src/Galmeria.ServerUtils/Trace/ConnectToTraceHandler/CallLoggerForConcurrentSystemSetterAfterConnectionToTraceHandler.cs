/*
 * Surrounds Handle on a wrapped IConcurrentConnectionToTraceHandler with logging. The arguments
 * are rendered through their ToString into one Debug message, the call is timed with a Stopwatch,
 * and the duration is logged at Debug on return. Exceptions are logged at Warning and rethrown as
 * they are, so the caller's error handling is unchanged.
 */
using System;
using System.Diagnostics;
using System.Text;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Guard;
using Prisarix.Common.Logging;

namespace Galmeria.ServerUtils.Trace.ConnectToTraceHandler;
[DebuggerStepThrough]
[InterceptorProxyClass]
internal sealed class CallLoggerForConcurrentSystemSetterAfterConnectionToTraceHandler : IConcurrentConnectionToTraceHandler
{
    internal CallLoggerForConcurrentSystemSetterAfterConnectionToTraceHandler(IConcurrentConnectionToTraceHandler __value, ILogger logger)
    {
        ThrowIf.Argument.IsNull(__value);
        ThrowIf.Argument.IsNull(logger);
        _logger = logger;
        __item0 = __value;
    }
    public void Handle(RepositoryWriteAccess writeAccess, ProductInstanceId instanceThatConnectedId, InstanceId victimId)
    {
        // The logged name is that of the wrapped class, which lets the log be matched to the
        // implementation whose work is timed.
        const string __METHOD_NAME = "Galmeria.ServerUtils.Trace.ConnectToTraceHandler.ConcurrentSystemSetterAfterConnectionToTraceHandler.Handle";
        var __arguments = new StringBuilder();
        __arguments.Append($"Galmeria.ModelsRepository.Connection.RepositoryWriteAccess writeAccess = {(writeAccess)} ");
        __arguments.Append($"Galmeria.ModelsRepository.DataProvider.ProductInstanceId instanceThatConnectedId = {(instanceThatConnectedId)} ");
        __arguments.Append($"Galmeria.ModelsRepository.DataProvider.InstanceId victimId = {(victimId)} ");
        _logger.Debug("{MethodName} is called {Arguments}", __METHOD_NAME, __arguments.ToString());
        // The stopwatch starts after the argument text is built and logged, so the reported time
        // covers only the wrapped call.
        Stopwatch stopwatch = Stopwatch.StartNew();
        try
        {
            __item0.Handle(writeAccess, instanceThatConnectedId, victimId);
            stopwatch.Stop();
            _logger.Debug("{MethodName} returns for {ElapsedTime} ms", __METHOD_NAME, stopwatch.ElapsedMilliseconds);
        }
        catch (Exception exception)
        {
            _logger.Warning("{MethodName} throws {@Exception}", __METHOD_NAME, exception);
            throw;
        }
    }
    private readonly IConcurrentConnectionToTraceHandler __item0;
    private readonly ILogger _logger;
}
