/*
 * Logs each merge command handled by a wrapped concurrent handler. The input is logged at debug
 * level on entry. The returned flag and elapsed milliseconds are logged on exit. A warning with
 * the exception is written before it is rethrown. Two values come back from the call: the returned
 * flag and the boolean output. Only the flag is logged; the merge outcome travels in the out
 * parameter without being recorded.
 */
using Galmeria.Interceptors;
using Galmeria.RepositoryCommands.Base;
using Galmeria.RepositoryCommands.Handlers.Base;
using Prisarix.Common.Guard;
using Prisarix.Common.Logging;
using System.Diagnostics.CodeAnalysis;

namespace Galmeria.RepositoryCommands.VCS.Handlers;
#region CallLogger
[System.Diagnostics.DebuggerStepThrough]
[InterceptorProxyClass]
internal sealed class CallLoggerForConcurrentMergeCommandHandler : IConcurrentRepositoryCommandHandler<System.Boolean,
    Galmeria.RepositoryCommands.VCS.Content.MergeCommand>
{
    private readonly IConcurrentRepositoryCommandHandler __item0;
    private readonly IConcurrentRepositoryCommandHandler<System.Boolean,
        Galmeria.RepositoryCommands.VCS.Content.MergeCommand> __item1;
    private readonly ILogger _logger;

    /// <summary>
    /// The casts happen eagerly, so a wrongly typed object fails at construction with
    /// InvalidCastException.
    /// </summary>
    internal CallLoggerForConcurrentMergeCommandHandler(object __value, ILogger logger)
    {
        ThrowIf.Argument.IsNull(__value);
        ThrowIf.Argument.IsNull(logger);
        _logger = logger;
        __item0 = (IConcurrentRepositoryCommandHandler)__value;
        __item1 = (IConcurrentRepositoryCommandHandler<System.Boolean,
            Galmeria.RepositoryCommands.VCS.Content.MergeCommand>)__value;
    }

    
    public bool TryHandle(Galmeria.RepositoryCommands.VCS.Content.MergeCommand input, [MaybeNullWhen(false)] out System.Boolean output)
    {
        const string methodName = "Galmeria.RepositoryCommands.VCS.Handlers.ConcurrentMergeCommandHandler.TryHandle";
        var __arguments__ = new System.Text.StringBuilder();
        __arguments__.Append($"Galmeria.RepositoryCommands.VCS.MergeCommand input = {input} ");
        _logger.Debug("{MethodName} is called {Arguments}", methodName, __arguments__.ToString());
        var stopwatch = System.Diagnostics.Stopwatch.StartNew();
        try
        {
            // The boolean output is written straight by the inner handler and is not part of the
            // debug entry that follows.
            var __return_value__ = __item1.TryHandle(input, out output);
            // Stopping first keeps the log write out of the timing.
            stopwatch.Stop();
            _logger.Debug("{MethodName} returns {ReturnValue} for {ElapsedTime} ms", methodName, __return_value__,
                stopwatch.ElapsedMilliseconds);
            return __return_value__;
        }
        catch (System.Exception e)
        {
                _logger.Warning("{MethodName} throws {@Exception}", methodName, e);
            // A bare throw preserves the stack trace.
            throw;
        }
    }
}
#endregion CallLogger
