/*
 * Wraps a repository loader with call logging. LoadData and the RepositoryName getter each forward
 * to the wrapped loader. Before each call, a debug entry records the call and its arguments; after
 * it, a debug entry records the result and the elapsed milliseconds. If the call throws, a warning
 * carries the exception, which is then rethrown. The wrapped object is received already typed as
 * the one interface it serves, so no casts are needed.
 */
using System;
using System.Diagnostics;
using System.Text;
using Galmeria.Interceptors;
using Prisarix.Common.Logging;

namespace Galmeria.ServerUtils.ProgramRepository.Families;

[DebuggerStepThrough]
[InterceptorProxyClass]
internal sealed class CallLoggerForConcurrentStandardProgramFamilyLoader : IConcurrentRepositoryLoader {
    private readonly IConcurrentRepositoryLoader __item0;

    private readonly ILogger _logger;

    internal CallLoggerForConcurrentStandardProgramFamilyLoader(IConcurrentRepositoryLoader __value, ILogger logger) {
        Guard.ThrowIf.Argument.IsNull(__value, nameof(__value));
        Guard.ThrowIf.Argument.IsNull(logger, nameof(logger));
        _logger = logger;
        __item0 = __value;
    }
    public LoadedData LoadData(string repositoryPath)
    {
        const string methodName = "Galmeria.ServerUtils.ProgramRepository.Families.ConcurrentStandardProgramFamilyLoader.LoadData";
        var stringBuilder = new StringBuilder();
        // Interpolating a null path yields empty text, so in the log a null path and an empty path
        // look the same.
        stringBuilder.Append($"string repositoryPath = {repositoryPath} ");
        _logger.Debug("{MethodName} is called {Arguments}", methodName, stringBuilder.ToString());
        var stopwatch = Stopwatch.StartNew();
        try
        {
            var result = __item0.LoadData(repositoryPath);
            stopwatch.Stop();
            // LoadedData is a struct, so passing it as a log argument boxes it on every call.
            _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, result, stopwatch.ElapsedMilliseconds);
            return result;
        }
        catch (Exception ex)
        {
            _logger.Warning("{MethodName} throws {@Exception}", methodName, ex);
            throw;
        }
    }

    public string RepositoryName
    {
        get
        {
            // The getter is logged under its accessor's metadata name, get_RepositoryName, because
            // a property has no ordinary method name.
            const string methodName = "Galmeria.ServerUtils.ProgramRepository.Families.ConcurrentStandardProgramFamilyLoader.get_RepositoryName";
            var stringBuilder = new StringBuilder();
            _logger.Debug("{MethodName} is called {Arguments}", methodName, stringBuilder.ToString());
            var stopwatch = Stopwatch.StartNew();
            try
            {
                // The name is read from the wrapped loader on every access; this wrapper stores
                // nothing.
                var result = __item0.RepositoryName;
                stopwatch.Stop();
                _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, result, stopwatch.ElapsedMilliseconds);
                return result;
            }
            catch (Exception ex)
            {
                _logger.Warning("{MethodName} throws {@Exception}", methodName, ex);
                throw;
            }
        }
    }
}
