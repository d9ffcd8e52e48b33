/*
 * Wraps an IRepeaterProvider so that every call is logged. Each of the four methods writes a Debug
 * entry with the method name and its rendered inputs, then forwards the call unchanged to the
 * wrapped provider. It then logs the result together with the elapsed milliseconds. Exceptions are
 * logged as warnings and rethrown, so callers see the same results, out values and failures as
 * they would from the wrapped provider alone. The wrapped provider and the logger are fixed at
 * construction and shared by all calls.
 */
using System.Text;
using System.Diagnostics;
using Prisarix.Common.Logging;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Products;

namespace Galmeria.Repeater;

/// <summary>
/// Прокси класса <seealso cref="RepeaterProvider"/>, в котором логируются вызовы методов, возвращаемые значения, время выполнения и факт генерации исключений.
/// </summary>
[DebuggerStepThrough]
[InterceptorProxyClass]
internal sealed class CallLoggerForRepeaterProvider : IRepeaterProvider
{
    /// <summary>
    /// The provider that does the actual work; each public method delegates to it exactly once.
    /// </summary>
    private readonly IRepeaterProvider _inner;
    private readonly ILogger _logger;

    internal CallLoggerForRepeaterProvider(IRepeaterProvider inner, ILogger logger)
    {
        // Both checks run before the fields are assigned, so neither field can be null once
        // construction succeeds.
        Guard.ThrowIf.Argument.IsNull(inner);
        Guard.ThrowIf.Argument.IsNull(logger);
        _logger = logger;
        _inner = inner;
    }

    public IProduct FindOrCreateRepeater(
        RepositoryWriteAccess access,
        IProductInstance repetitiveProduct,
        bool forceToBeSegment,
        out bool newRepeaterCreated)
    {
        // The label names RepeaterProvider rather than this proxy, so log entries read as calls to
        // the wrapped class. Both FindOrCreateRepeater overloads use the same label, and their
        // entries differ only in the argument text.
        var methodName = "Galmeria.Repeater.RepeaterProvider.FindOrCreateRepeater";
        // Arguments are joined into one space-separated string through each value's ToString. The
        // out parameter is left out, and it is not logged after the call either.
        var arguments = new StringBuilder();
        arguments.Append($"Galmeria.ModelsRepository.Connection.RepositoryWriteAccess access = {access} ");
        arguments.Append($"Galmeria.ModelsRepository.Products.IProductInstance repetitiveProduct = {repetitiveProduct} ");
        arguments.Append($"bool forceToBeSegment = {forceToBeSegment} ");
        _logger.Debug("{MethodName} is called {Arguments}", methodName, arguments.ToString());

        // Timing starts after the call entry is written, so formatting the arguments is not
        // counted in the elapsed time.
        var stopwatch = Stopwatch.StartNew();
        try
        {
            var result = _inner.FindOrCreateRepeater(access, repetitiveProduct, forceToBeSegment, out newRepeaterCreated);
            // The stopwatch is stopped before logging, so the reported time covers only the inner
            // call. On the exception path its value is never read.
            stopwatch.Stop();
            _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, result, stopwatch.ElapsedMilliseconds);
            return result;
        }
        catch (Exception exception)
        {
            // The exception is passed as a structured value at Warning level. The bare throw
            // rethrows the same exception with its original stack trace.
            _logger.Warning("{MethodName} throws {@Exception}", methodName, exception);
            throw;
        }
    }

    public IProduct FindOrCreateRepeater(
        RepositoryWriteAccess access,
        IProduct repetitiveProduct,
        bool forceToBeSegment,
        out bool newRepeaterCreated)
    {
        var methodName = "Galmeria.Repeater.RepeaterProvider.FindOrCreateRepeater";
        var arguments = new StringBuilder();
        arguments.Append($"Galmeria.ModelsRepository.Connection.RepositoryWriteAccess access = {access} ");
        arguments.Append($"Galmeria.ModelsRepository.Products.IProduct repetitiveProduct = {repetitiveProduct} ");
        arguments.Append($"bool forceToBeSegment = {forceToBeSegment} ");
        _logger.Debug("{MethodName} is called {Arguments}", methodName, arguments.ToString());

        var stopwatch = Stopwatch.StartNew();
        try
        {
            // Same flow as the IProductInstance overload; only the declared type written into the
            // argument text differs.
            var result = _inner.FindOrCreateRepeater(access, repetitiveProduct, forceToBeSegment, out newRepeaterCreated);
            stopwatch.Stop();
            _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, result, stopwatch.ElapsedMilliseconds);
            return result;
        }
        catch (Exception exception)
        {
            _logger.Warning("{MethodName} throws {@Exception}", methodName, exception);
            throw;
        }
    }

    public IProduct CreateRepeater(
        RepositoryWriteAccess access,
        IProduct repetitiveProduct,
        bool forceToBeSegment)
    {
        var methodName = "Galmeria.Repeater.RepeaterProvider.CreateRepeater";
        var arguments = new StringBuilder();
        arguments.Append($"Galmeria.ModelsRepository.Connection.RepositoryWriteAccess access = {access} ");
        arguments.Append($"Galmeria.ModelsRepository.Products.IProduct repetitiveProduct = {repetitiveProduct} ");
        arguments.Append($"bool forceToBeSegment = {forceToBeSegment} ");
        _logger.Debug("{MethodName} is called {Arguments}", methodName, arguments.ToString());

        var stopwatch = Stopwatch.StartNew();
        try
        {
            var result = _inner.CreateRepeater(access, repetitiveProduct, forceToBeSegment);
            stopwatch.Stop();
            _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, result, stopwatch.ElapsedMilliseconds);
            return result;
        }
        catch (Exception exception)
        {
            _logger.Warning("{MethodName} throws {@Exception}", methodName, exception);
            throw;
        }
    }

    public IEnumerable<IProduct> FindRepeaters(RepositoryWriteAccess access, IProduct repetitiveProduct)
    {
        var methodName = "Galmeria.Repeater.RepeaterProvider.FindRepeaters";
        var arguments = new StringBuilder();
        arguments.Append($"Galmeria.ModelsRepository.Connection.RepositoryWriteAccess access = {access} ");
        arguments.Append($"Galmeria.ModelsRepository.Products.IProduct repetitiveProduct = {repetitiveProduct} ");
        _logger.Debug("{MethodName} is called {Arguments}", methodName, arguments.ToString());

        var stopwatch = Stopwatch.StartNew();
        try
        {
            // If the inner provider returns a lazily evaluated sequence, the measured time covers
            // only obtaining it, not enumerating it. Exceptions raised during enumeration then
            // surface later, outside this try block, and are not logged here.
            var result = _inner.FindRepeaters(access, repetitiveProduct);
            stopwatch.Stop();
            _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, result, stopwatch.ElapsedMilliseconds);
            return result;
        }
        catch (Exception exception)
        {
            _logger.Warning("{MethodName} throws {@Exception}", methodName, exception);
            throw;
        }
    }
}
