/*
 * Wraps another IConcurrentFamilyFacadeDataCreator and forwards both creation calls to it
 * unchanged, logging around each one. Every call logs its argument at debug level and times the
 * wrapped call with a stopwatch. On success it logs the returned data and the elapsed
 * milliseconds. On an exception it logs a warning with the exception and rethrows it. The logged
 * method names refer to ConcurrentFamilyFacadeDataCreator, not to this wrapper, so log entries
 * read as calls of the wrapped creator.
 */
#nullable enable

using System.Text;

using Prisarix.Common.Logging;

using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Families;

using System.Diagnostics;

namespace Galmeria.ServerUtils;

/// <summary>
/// Logs calls of the concurrent family facade data creator
/// </summary>
[DebuggerStepThrough]
[Galmeria.Interceptors.InterceptorProxyClass]
internal sealed class CallLoggerForConcurrentFamilyFacadeDataCreator
    : IConcurrentFamilyFacadeDataCreator
{
    /// <summary>
    /// Creates new parameterized family data 
    /// </summary> 
    public IFamilyFacadeData CreateFamilyData(IFamilyDescription familyDescription)
    {
        string methodName = "Galmeria.ServerUtils.ConcurrentFamilyFacadeDataCreator.CreateFamilyData";
        var @arguments = new StringBuilder();
        // The argument is rendered through interpolation, so a null description appears as an
        // empty value instead of failing.
        @arguments.Append($"Galmeria.ModelsRepository.Families.IFamilyDescription familyDescription = {familyDescription} ");
        _logger.Debug("{MethodName} is called {Arguments}", methodName, @arguments.ToString());
        // The stopwatch starts after the call log is written and stops before the result log, so
        // the measured time covers only the wrapped call.
        Stopwatch stopwatch = Stopwatch.StartNew();
#pragma warning disable CS8604
        try
        {
            IFamilyFacadeData result = __item0.CreateFamilyData(familyDescription);
            stopwatch.Stop();
            _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms",
                methodName, result, stopwatch.ElapsedMilliseconds);
            return result;
        }
        catch (Exception exception)
        {
            _logger.Warning("{MethodName} throws {@Exception}", methodName, exception);
            // A bare throw keeps the original stack trace; no elapsed time is logged on this path.
            throw;
        };
#pragma warning restore CS8604
    }

    /// <summary>
    /// Creates new parameterized family data 
    /// </summary> 
    public IFamilyFacadeData CreateProgramFamilyData(IFamilyDescription familyDescription)
    {
        string methodName = "Galmeria.ServerUtils.ConcurrentFamilyFacadeDataCreator.CreateProgramFamilyData";
        var @arguments = new StringBuilder();
        @arguments.Append($"Galmeria.ModelsRepository.Families.IFamilyDescription familyDescription = {familyDescription} ");
        _logger.Debug("{MethodName} is called {Arguments}", methodName, @arguments.ToString());
        Stopwatch stopwatch = Stopwatch.StartNew();
#pragma warning disable CS8604
        try
        {
            IFamilyFacadeData result = __item0.CreateProgramFamilyData(familyDescription);
            stopwatch.Stop();
            _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms",
                methodName, result, stopwatch.ElapsedMilliseconds);
            return result;
        }
        catch (Exception exception)
        {
            _logger.Warning("{MethodName} throws {@Exception}", methodName, exception);
            throw;
        };
#pragma warning restore CS8604
    }

    private readonly IConcurrentFamilyFacadeDataCreator __item0;

    private readonly ILogger _logger;

    internal CallLoggerForConcurrentFamilyFacadeDataCreator(
        IConcurrentFamilyFacadeDataCreator __value,
        ILogger logger)
    {
        // Both dependencies are checked before any field is set, so a null argument throws instead
        // of producing a wrapper without a target or logger.
        Guard.ThrowIf.Argument.IsNull(__value);
        Guard.ThrowIf.Argument.IsNull(logger);
        _logger = logger;
        __item0 = __value;
    }
}
