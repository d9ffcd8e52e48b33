/*
 * Wraps a family data provider so that each call is logged. Before the call, a debug entry records
 * the method name and its arguments. After it, a debug entry records the result and the elapsed
 * milliseconds. If the call throws, a warning records the exception, which is then rethrown
 * unchanged. The wrapped object is stored once per interface it must serve, and each method
 * forwards through one of those typed references.
 */
using System;
using System.Diagnostics;
using System.Text;
using Galmeria.Interceptors;
using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Common.Logging;

namespace Galmeria.ServerUtils.ProgramRepository.Families;

[DebuggerStepThrough]
[InterceptorProxyClass]
public sealed class CallLoggerForConcurrentStandardFamilyDataProvider : IConcurrentStandardFamilyDataProvider {
    private readonly IConcurrentProgramFamilyProvider __item0;
    private readonly IConcurrentReadWriteProgramFamilyProvider __item1;
    private readonly IConcurrentReadWriteStandardFamilyDataProvider __item2;
    private readonly IConcurrentStandardFamilyDataProvider __item3;

    private readonly ILogger _logger;

    internal CallLoggerForConcurrentStandardFamilyDataProvider(object __value, ILogger logger) {
        Guard.ThrowIf.Argument.IsNull(__value, nameof(__value));
        Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));
        _logger = logger;
        // Each cast throws InvalidCastException here if the wrapped object lacks that interface,
        // so a mismatched object fails at construction rather than on its first call.
        __item0 = (IConcurrentProgramFamilyProvider)__value;
        __item1 = (IConcurrentReadWriteProgramFamilyProvider)__value;
        __item2 = (IConcurrentReadWriteStandardFamilyDataProvider)__value;
        __item3 = (IConcurrentStandardFamilyDataProvider)__value;
    }
    public ConstantList<ProgramFamilyData> GetFamilies()
    {
        // The logged name is that of the wrapped provider class, not of this wrapper, so log
        // entries read as calls on the real provider.
        const string methodName = "Galmeria.ServerUtils.ProgramRepository.Families.ConcurrentStandardFamilyDataProvider.GetFamilies";
        // GetFamilies has no arguments, so the builder stays empty and the Arguments slot is
        // logged blank.
        var stringBuilder = new StringBuilder();
        _logger.Debug("{MethodName} is called {Arguments}", methodName, stringBuilder.ToString());
        // The stopwatch starts after the entry log, so the elapsed time covers only the forwarded
        // call.
        var stopwatch = Stopwatch.StartNew();
        try
        {
            var result = __item0.GetFamilies();
            stopwatch.Stop();
            _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, result, stopwatch.ElapsedMilliseconds);
            return result;
        }
        catch (Exception ex)
        {
            _logger.Warning("{MethodName} throws {@Exception}", methodName, ex);
            // A bare throw keeps the original stack trace after the warning is logged.
            throw;
        }
    }

    public void AddRange(ConstantList<ProgramFamilyData> additionalData)
    {
        const string methodName = "Galmeria.ServerUtils.ProgramRepository.Families.ConcurrentStandardFamilyDataProvider.AddRange";
        var stringBuilder = new StringBuilder();
        // The list is interpolated through its ToString form, so what the log shows depends on how
        // ConstantList formats itself.
        stringBuilder.Append($"Prisarix.Collections.WriteProtected.Constant.List.ConstantList<Galmeria.ServerUtils.ProgramRepository.Families.ProgramFamilyData> additionalData = {additionalData} ");
        _logger.Debug("{MethodName} is called {Arguments}", methodName, stringBuilder.ToString());
        var stopwatch = Stopwatch.StartNew();
        try
        {
            // AddRange forwards through the IConcurrentReadWriteProgramFamilyProvider reference;
            // GetFamilies uses the IConcurrentProgramFamilyProvider one. Both point at the same
            // object.
            __item1.AddRange(additionalData);
            stopwatch.Stop();
            // A void method has no return value, so this entry logs only the elapsed time.
            _logger.Debug("{MethodName} returns for {ElapsedTime} ms", methodName, stopwatch.ElapsedMilliseconds);
        }
        catch (Exception ex)
        {
            _logger.Warning("{MethodName} throws {@Exception}", methodName, ex);
            throw;
        }
    }
}
