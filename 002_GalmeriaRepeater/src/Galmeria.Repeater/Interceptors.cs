/*
 * Logging proxies that wrap a repeater configurator and a product instance comparer behind the
 * same interfaces. Each call formats its arguments into one string, writes a Debug entry, starts a
 * Stopwatch and forwards the call unchanged to the wrapped object. On success a second Debug entry
 * records the elapsed milliseconds, plus the return value for the comparer. On an exception a
 * Warning is written and the exception is rethrown, so callers see the same results and failures
 * as they would without the proxy.
 */
using System;
using System.Diagnostics;
using System.Text;

using Galmeria.Interceptors;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Products;
using Prisarix.Common.Logging;
using Prisarix.Common.ValueObjects.Common;

using static Guard.ThrowIf;

namespace Galmeria.Repeater;

[DebuggerStepThrough]
[InterceptorProxyClass]
internal sealed class CallLoggerForConcurrentRepeaterConfigurator : IConcurrentRepeaterConfigurator
{
    /// <summary>
    /// Both the wrapped implementation and the logger are checked by the guard before being stored;
    /// the proxy keeps no other state.
    /// </summary>
    internal CallLoggerForConcurrentRepeaterConfigurator(IConcurrentRepeaterConfigurator @value, ILogger logger)
    {
        Argument.IsNull(@value);
        Argument.IsNull(logger);

        _logger = logger;
        _item0 = @value;
    }

    public void SetupRepeaterTransformation(IFamilyComposition repeatingProduct,
                                            TransformationMatrix productTransformation,
                                            IAxis productAxis,
                                            IProductInstance repeaterInstance)
    {
        const string methodName = "Galmeria.Repeater.ConcurrentRepeaterConfigurator.SetupRepeaterTransformation";
        var parameters = new StringBuilder();
        // Each argument is rendered through string interpolation, that is its ToString, and a
        // trailing space separates the entries; a null argument renders as nothing after the
        // equals sign.
        parameters.Append($"Galmeria.ModelsRepository.Products.IFamilyComposition repeatingProduct = {repeatingProduct} ");
        parameters.Append($"Prisarix.Common.ValueObjects.Common.TransformationMatrix productTransformation = {productTransformation} ");
        parameters.Append($"Galmeria.ModelsRepository.BasicData.IAxis productAxis = {productAxis} ");
        parameters.Append($"Galmeria.ModelsRepository.Products.IProductInstance repeaterInstance = {repeaterInstance} ");

        _logger.Debug("{MethodName} is called {Arguments}", methodName, parameters.ToString());
        Stopwatch stopwatch = Stopwatch.StartNew();

        try
        {
            // The call goes to the wrapped configurator with the same arguments in the same order;
            // nothing more is logged until it returns or throws.
            _item0.SetupRepeaterTransformation(repeatingProduct, productTransformation, productAxis, repeaterInstance);

            stopwatch.Stop();
            _logger.Debug("{MethodName} returns for {ElapsedTime} ms", methodName, stopwatch.ElapsedMilliseconds);
        }
        catch (Exception ex)
        {
            // The Warning entry is written before the bare throw, which rethrows the same
            // exception object with its original stack trace, so logging never swallows a failure.
            _logger.Warning("{MethodName} throws {@Exception}", methodName, ex);
            throw;
        }
    }

    private readonly IConcurrentRepeaterConfigurator _item0;
    private readonly ILogger _logger;
}

[DebuggerStepThrough]
[InterceptorProxyClass]
internal sealed class CallLoggerForProductInstanceComparer : IProductInstanceComparer
{
    internal CallLoggerForProductInstanceComparer(IProductInstanceComparer @value, ILogger logger)
    {
        Argument.IsNull(@value);
        Argument.IsNull(logger);

        _logger = logger;
        _item0 = @value;
    }

    public bool AreProductInstancesEqual(IProductInstance leftProductInstance, IProductInstance rightProductInstance)
    {
        const string methodName = "Galmeria.Repeater.ProductInstanceComparer.AreProductInstancesEqual";
        var parameters = new StringBuilder();
        parameters.Append($"Galmeria.ModelsRepository.Products.IProductInstance leftProductInstance = {leftProductInstance} ");
        parameters.Append($"Galmeria.ModelsRepository.Products.IProductInstance rightProductInstance = {rightProductInstance} ");

        _logger.Debug("{MethodName} is called {Arguments}", methodName, parameters.ToString());
        Stopwatch stopwatch = Stopwatch.StartNew();

        try
        {
            var @return = _item0.AreProductInstancesEqual(leftProductInstance, rightProductInstance);

            stopwatch.Stop();
            // The comparer's boolean result is logged alongside the elapsed time and then returned
            // untouched.
            _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, @return, stopwatch.ElapsedMilliseconds);

            return @return;
        }
        catch (Exception ex)
        {
            _logger.Warning("{MethodName} throws {@Exception}", methodName, ex);
            throw;
        }
    }

    private readonly IProductInstanceComparer _item0;
    private readonly ILogger _logger;
}
