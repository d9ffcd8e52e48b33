/*
 * Wraps another IConcurrentExternalRepositoryStorage and forwards each of its four calls to it
 * unchanged, logging around every call. Each method first builds a text of its arguments and logs
 * it at Debug level. It then times the inner call with a Stopwatch and logs the result and the
 * elapsed milliseconds at Debug. If the inner call throws, it logs the exception as a Warning and
 * rethrows it. The wrapper keeps no state beyond the inner storage and the logger, so any rules on
 * call order are those of the inner storage.
 */
using System.Text;
using Galmeria.ModelsRepository.DataProvider;
using Prisarix.Common.Logging;
using Galmeria.Interceptors;
using Galmeria.Core.Container;
using System.Diagnostics;
using Prisarix.Common.Guard;
using System;
using Galmeria.ModelsRepository;

namespace Galmeria.ServerUtils;

[global::System.Diagnostics.DebuggerStepThrough()]
[global::Galmeria.Interceptors.InterceptorProxyClass()]
internal sealed class CallLoggerForConcurrentExternalRepositoryStorage
    : IConcurrentExternalRepositoryStorage
{
    /// <summary>
    /// Inner storage that every call is forwarded to. It is set once in the constructor and cannot
    /// be null.
    /// </summary>
    private readonly IConcurrentExternalRepositoryStorage __item0;
    private readonly global::Prisarix.Common.Logging.ILogger _logger;
    internal CallLoggerForConcurrentExternalRepositoryStorage(IConcurrentExternalRepositoryStorage __value, global::Prisarix.Common.Logging.ILogger logger)
    {
        // Both arguments are rejected when null, so no method below needs to check the inner
        // storage or the logger again.
        Guard.ThrowIf.Argument.IsNull(__value, "__value");
        Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));
        this._logger = logger;
        this.__item0 = __value;
    }
    /// <inheritdoc />
public global::Galmeria.ServerUtils.ExternalRepositoryManipulationResult<global::Galmeria.ModelsRepository.DataProvider.ExternalReadAccessRepositoryDescriptor> OpenExistingRepositoryForRead(global::Galmeria.Container.ILifetime externalRepositoryLifetime, string repositoryPath)
{
// The logged name is that of the wrapped ConcurrentExternalRepositoryStorage, not of this class,
// so log lines read as coming from the storage itself.
const string methodName = "Galmeria.ServerUtils.ConcurrentExternalRepositoryStorage.OpenExistingRepositoryForRead";
    var arguments = new StringBuilder();
// Values are formatted through string interpolation, so a null repositoryPath appears as an empty
// value in the log instead of causing a failure here.
arguments.Append($"Galmeria.Container.ILifetime externalRepositoryLifetime = {externalRepositoryLifetime} ");
arguments.Append($"string repositoryPath = {repositoryPath} ");
    _logger.Debug(@"{MethodName} is called {Arguments}", methodName, arguments.ToString());
    // The stopwatch starts after the entry line is logged, so the measured milliseconds cover only
    // the inner call.
    global::System.Diagnostics.Stopwatch elapsedTime = Stopwatch.StartNew();
    try
    {
        var result = __item0.OpenExistingRepositoryForRead(externalRepositoryLifetime, repositoryPath);
        elapsedTime.Stop();
        // This line is only reached when the inner call returns. If it throws, no elapsed time is
        // logged.
        _logger.Debug(@"{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, result, elapsedTime.ElapsedMilliseconds);
        return result;
    }
    catch(Exception ex)
    {
        _logger.Warning(@"{MethodName} throws {@Exception}", methodName, ex);
        // A bare throw rethrows the same exception with its original stack trace, so callers see
        // exactly what the inner storage threw.
        throw;
    }
}
/// <inheritdoc />
public global::Galmeria.ServerUtils.ExternalRepositoryManipulationResult<global::Galmeria.ModelsRepository.DataProvider.ExternalWriteAccessRepositoryDescriptor> CreateNewRepositoryForWrite(global::Galmeria.Container.ILifetime externalRepositoryLifetime, string repositoryPath)
{
const string methodName = "Galmeria.ServerUtils.ConcurrentExternalRepositoryStorage.CreateNewRepositoryForWrite";
    var arguments = new StringBuilder();
arguments.Append($"Galmeria.Container.ILifetime externalRepositoryLifetime = {externalRepositoryLifetime} ");
arguments.Append($"string repositoryPath = {repositoryPath} ");
    _logger.Debug(@"{MethodName} is called {Arguments}", methodName, arguments.ToString());
    global::System.Diagnostics.Stopwatch elapsedTime = Stopwatch.StartNew();
    try
    {
        var result = __item0.CreateNewRepositoryForWrite(externalRepositoryLifetime, repositoryPath);
        elapsedTime.Stop();
        _logger.Debug(@"{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, result, elapsedTime.ElapsedMilliseconds);
        return result;
    }
    catch(Exception ex)
    {
        _logger.Warning(@"{MethodName} throws {@Exception}", methodName, ex);
        throw;
    }
}
/// <inheritdoc />
public bool TryGetReadAccessRepository(global::Galmeria.ModelsRepository.DataProvider.ExternalReadAccessRepositoryDescriptor repositoryDescriptor, [global::System.Diagnostics.CodeAnalysis.MaybeNullWhen(false)] out global::Galmeria.ModelsRepository.IExternalReadAccessRepository repository)
{
const string methodName = "Galmeria.ServerUtils.ConcurrentExternalRepositoryStorage.TryGetReadAccessRepository";
    var arguments = new StringBuilder();
arguments.Append($"Galmeria.ModelsRepository.DataProvider.ExternalReadAccessRepositoryDescriptor repositoryDescriptor = {repositoryDescriptor} ");
    _logger.Debug(@"{MethodName} is called {Arguments}", methodName, arguments.ToString());
    global::System.Diagnostics.Stopwatch elapsedTime = Stopwatch.StartNew();
    try
    {
        // The out repository is passed straight through to the caller and is not logged. Only the
        // boolean result appears in the return log line.
        var result = __item0.TryGetReadAccessRepository(repositoryDescriptor, out repository);
        elapsedTime.Stop();
        _logger.Debug(@"{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, result, elapsedTime.ElapsedMilliseconds);
        return result;
    }
    catch(Exception ex)
    {
        _logger.Warning(@"{MethodName} throws {@Exception}", methodName, ex);
        throw;
    }
}
/// <inheritdoc />
public bool TryGetWriteAccessRepository(global::Galmeria.ModelsRepository.DataProvider.ExternalWriteAccessRepositoryDescriptor repositoryDescriptor, [global::System.Diagnostics.CodeAnalysis.MaybeNullWhen(false)] out global::Galmeria.ModelsRepository.IExternalWriteAccessRepository repository)
{
const string methodName = "Galmeria.ServerUtils.ConcurrentExternalRepositoryStorage.TryGetWriteAccessRepository";
    var arguments = new StringBuilder();
arguments.Append($"Galmeria.ModelsRepository.DataProvider.ExternalWriteAccessRepositoryDescriptor repositoryDescriptor = {repositoryDescriptor} ");
    _logger.Debug(@"{MethodName} is called {Arguments}", methodName, arguments.ToString());
    global::System.Diagnostics.Stopwatch elapsedTime = Stopwatch.StartNew();
    try
    {
        // As in the read variant, the write repository reaches the caller only through the out
        // parameter, and only the boolean is logged.
        var result = __item0.TryGetWriteAccessRepository(repositoryDescriptor, out repository);
        elapsedTime.Stop();
        _logger.Debug(@"{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, result, elapsedTime.ElapsedMilliseconds);
        return result;
    }
    catch(Exception ex)
    {
        _logger.Warning(@"{MethodName} throws {@Exception}", methodName, ex);
        throw;
    }
}
	
}
