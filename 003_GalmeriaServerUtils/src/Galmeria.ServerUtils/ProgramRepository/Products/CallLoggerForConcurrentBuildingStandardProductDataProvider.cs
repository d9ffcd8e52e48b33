/*
 * Logs every call made through the IConcurrentSpecificStandardProductDataProvider interface and
 * forwards it to one target object, which is held under two interface views. Each member builds an
 * argument string and writes a Debug entry before the call. It then times only the forwarded call
 * with a Stopwatch and writes a Debug entry with the result and the elapsed milliseconds. A thrown
 * exception is written as a Warning and rethrown unchanged, so callers see the same exception they
 * would see without the logger.
 */
using System.Diagnostics;
using System.Text;

using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Common.Logging;

using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Products;
using Galmeria.Interceptors;

namespace Galmeria.ServerUtils.ProgramRepository.Products;

/// <summary>
/// Класс логгера вызова методов интерфейса <see cref="IConcurrentSpecificStandardProductDataProvider"/>
/// </summary>
[DebuggerStepThrough]
[InterceptorProxyClass]
internal sealed
class CallLoggerForConcurrentBuildingStandardProductDataProvider : IConcurrentSpecificStandardProductDataProvider
{
    /// <summary>
    /// View of the target used only by GetProducts; the other members go through __item1.
    /// </summary>
    private readonly IConcurrentProgramProductProvider __item0;
    private readonly IConcurrentSpecificStandardProductDataProvider __item1;
    private readonly ILogger _logger;

    /// <summary>
    /// Конструктор класса <see cref="CallLoggerForConcurrentBuildingStandardProductDataProvider"/>
    /// </summary>
    /// <param name="__value">Целевой объект</param>
    /// <param name="logger">Объект ведения журнала событий</param>
    internal CallLoggerForConcurrentBuildingStandardProductDataProvider(object __value, ILogger logger)
    {
        Guard.ThrowIf.Argument.IsNull(__value);
        Guard.ThrowIf.Argument.IsNull(logger);

        _logger = logger;
        // Both casts run on the same object, so a target that does not implement both interfaces
        // throws InvalidCastException here at construction rather than on a later call.
        __item0 = (IConcurrentProgramProductProvider)__value;
        __item1 = (IConcurrentSpecificStandardProductDataProvider)__value;
    }

    /// <summary>
    /// Интерфейс вызова методов с ведением журнала событий
    /// </summary>
    public ConstantList<IProgramProductData> GetProducts()
    {
        string __fn = "Galmeria.ServerUtils.ProgramRepository.Products.ConcurrentBuildingStandardProductDataProvider.GetProducts";
        // Left empty because GetProducts takes no arguments, so the Arguments placeholder logs an
        // empty string.
        StringBuilder __sb = new StringBuilder();
        _logger.Debug("{MethodName} is called {Arguments}", __fn, __sb.ToString());
        // Started after the entry log so the elapsed time covers only the forwarded call.
        Stopwatch __sw = Stopwatch.StartNew();

        try
        {
            ConstantList<IProgramProductData> __res = __item0.GetProducts();
            __sw.Stop();
            _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __fn, __res, __sw.ElapsedMilliseconds);
            return __res;
        }
        catch (Exception __ex)
        {
            // No elapsed time is logged on failure, and the bare throw keeps the original stack
            // trace.
            _logger.Warning("{MethodName} throws {@Exception}", __fn, __ex);
            throw;
        }
    }

    /// <summary>
    /// Интерфейс вызова методов с ведением журнала событий
    /// </summary>
    public bool AddIfContainsFamily(IReadOnlyProduct product)
    {
        string __fn = "Galmeria.ServerUtils.ProgramRepository.Products.ConcurrentBuildingStandardProductDataProvider.AddIfContainsFamily";
        StringBuilder __sb = new StringBuilder();
        // The product is logged through its ToString, and a null product interpolates as an empty
        // string; the forwarded call decides how null is handled.
        __sb.Append($"Galmeria.ModelsRepository.Products.IReadOnlyProduct product = { product} ");
        _logger.Debug("{MethodName} is called {Arguments}", __fn, __sb.ToString());
        Stopwatch __sw = Stopwatch.StartNew();

        try
        {
            bool __res = __item1.AddIfContainsFamily(product);
            __sw.Stop();
            _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __fn, __res, __sw.ElapsedMilliseconds);
            return __res;
        }
        catch (Exception __ex)
        {
            _logger.Warning("{MethodName} throws {@Exception}", __fn, __ex);
            throw;
        }
    }

    /// <summary>
    /// Интерфейс вызова методов с ведением журнала событий
    /// </summary>
    public Type FamilyFacadeType
    {
        get
        {
            string __fn = "Galmeria.ServerUtils.ProgramRepository.Products.ConcurrentBuildingStandardProductDataProvider.get_FamilyFacadeType";
            StringBuilder __sb = new StringBuilder();
            _logger.Debug("{MethodName} is called {Arguments}", __fn, __sb.ToString());
            Stopwatch __sw = Stopwatch.StartNew();

            try
            {
                // Even this simple property read is wrapped, so every access produces two Debug
                // entries.
                Type __res = __item1.FamilyFacadeType;
                __sw.Stop();
                _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", __fn, __res, __sw.ElapsedMilliseconds);
                return __res;
            }
            catch (Exception __ex)
            {
                _logger.Warning("{MethodName} throws {@Exception}", __fn, __ex);
                throw;
            }
        }
    }
}
