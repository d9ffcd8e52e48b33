/*
 * Adapts ordinary Task and ValueTask awaiters so they can be awaited inside a CadTask method and
 * also hand the builder a cancellation token source. Each awaitable stores the wrapped awaiter's
 * completion registration, completion check and result retrieval as delegates, forwards to them,
 * and serves as its own awaiter. CadTaskMethodBuilder<T> reads CancellationTokenSource through
 * ICancellationTokenSourceProvider when it registers a continuation and passes it to the thread
 * blocker while it waits. CadTaskAwaitableFactory builds both variants from the four configured
 * awaiter kinds, which TaskExtensions obtains with ConfigureAwait(false).
 */
using System.Runtime.CompilerServices;

namespace Galmeria.CadPlatform.Tasks;

public readonly struct CadTaskAwaitable : ICriticalNotifyCompletion, ICancellationTokenSourceProvider
{
    /// <summary>
    /// Delegates into the wrapped awaiter, called on each use rather than cached, so IsCompleted
    /// and GetResult reflect the awaited operation at the moment they are read.
    /// </summary>
    private readonly Action<Action> _onCompletedAction;
    private readonly Action<Action> _unsafeOnCompletedAction;
    private readonly Func<bool> _checkCompleteStatusAction;
    private readonly Action _getResultAction;

    public CadTaskAwaitable
    (
        Action<Action> onCompletedAction,
        Action<Action> unsafeOnCompletedAction,
        Func<bool> checkCompleteStatusAction,
        Action getResultAction,
        CancellationTokenSource? tokenSource
    )
    {
        Guard.ThrowIf.Argument.IsNull(onCompletedAction);
        Guard.ThrowIf.Argument.IsNull(unsafeOnCompletedAction);
        Guard.ThrowIf.Argument.IsNull(checkCompleteStatusAction);
        Guard.ThrowIf.Argument.IsNull(getResultAction);

        _onCompletedAction = onCompletedAction;
        _unsafeOnCompletedAction = unsafeOnCompletedAction;
        _checkCompleteStatusAction = checkCompleteStatusAction;
        _getResultAction = getResultAction;

        // May be null; the builder then records null for this await and passes null to the thread
        // blocker.
        CancellationTokenSource = tokenSource;
    }

    #region ICriticalNotifyCompletion implementation

    public void OnCompleted(Action continuation)
    {
        Guard.ThrowIf.Argument.IsNull(continuation);

        _onCompletedAction.Invoke(continuation);
    }

    public void UnsafeOnCompleted(Action continuation)
    {
        Guard.ThrowIf.Argument.IsNull(continuation);

        _unsafeOnCompletedAction.Invoke(continuation);
    }

    #endregion

    /// <summary>
    /// Returns itself, so a value of this type can be awaited directly without a separate awaiter
    /// type.
    /// </summary>
    public CadTaskAwaitable GetAwaiter() => this;

    public bool IsCompleted => _checkCompleteStatusAction.Invoke();

    /// <summary>
    /// Lets whatever the wrapped awaiter's GetResult throws, such as the task's exception or a
    /// cancellation, propagate to the awaiting method.
    /// </summary>
    public void GetResult()
    {
        _getResultAction.Invoke();
    }

    /// <summary>
    /// Exposed to the builder through ICancellationTokenSourceProvider.
    /// </summary>
    public CancellationTokenSource? CancellationTokenSource { get; }
}

/// <summary>
/// Same shape as the non-generic awaitable, but GetResult returns the awaited task's value.
/// </summary>
public readonly struct CadTaskAwaitable<T> : ICriticalNotifyCompletion, ICancellationTokenSourceProvider
{
    private readonly Action<Action> _onCompletedAction;
    private readonly Action<Action> _unsafeOnCompletedAction;
    private readonly Func<bool> _checkCompleteStatusAction;
    private readonly Func<T> _getResultAction;

    public CadTaskAwaitable
    (
        Action<Action> onCompletedAction,
        Action<Action> unsafeOnCompletedAction,
        Func<bool> checkCompleteStatusAction,
        Func<T> getResultAction,
        CancellationTokenSource? tokenSource
    )
    {
        Guard.ThrowIf.Argument.IsNull(onCompletedAction);
        Guard.ThrowIf.Argument.IsNull(unsafeOnCompletedAction);
        Guard.ThrowIf.Argument.IsNull(checkCompleteStatusAction);
        Guard.ThrowIf.Argument.IsNull(getResultAction);

        // Assignment order differs from the non-generic version but has no effect, since all four
        // delegates are already null-checked.
        _getResultAction = getResultAction;
        _checkCompleteStatusAction = checkCompleteStatusAction;
        _unsafeOnCompletedAction = unsafeOnCompletedAction;
        _onCompletedAction = onCompletedAction;

        CancellationTokenSource = tokenSource;
    }

    #region ICriticalNotifyCompletion implementation

    public void OnCompleted(Action continuation)
    {
        Guard.ThrowIf.Argument.IsNull(continuation);

        _onCompletedAction.Invoke(continuation);
    }

    public void UnsafeOnCompleted(Action continuation)
    {
        Guard.ThrowIf.Argument.IsNull(continuation);

        _unsafeOnCompletedAction.Invoke(continuation);
    }

    #endregion

    public CadTaskAwaitable<T> GetAwaiter() => this;

    public bool IsCompleted => _checkCompleteStatusAction.Invoke();

    public T GetResult()
    {
        return _getResultAction.Invoke();
    }

    public CancellationTokenSource? CancellationTokenSource { get; }
}

/// <summary>
/// Each overload captures the configured awaiter: the method groups bind to a boxed copy and the
/// lambda to a closure copy, and because every copy refers to the same awaited operation, they all
/// observe one completion.
/// </summary>
internal static class CadTaskAwaitableFactory
{
    public static CadTaskAwaitable Create
    (
        ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter, CancellationTokenSource? tokenSource = null
    )
    {
        return new CadTaskAwaitable
        (
            awaiter.OnCompleted,
            awaiter.UnsafeOnCompleted,
            () => awaiter.IsCompleted,
            awaiter.GetResult,
            tokenSource
        );
    }

    public static CadTaskAwaitable<T> Create<T>
    (
        ConfiguredTaskAwaitable<T>.ConfiguredTaskAwaiter awaiter, CancellationTokenSource? tokenSource = null
    )
    {
        return new CadTaskAwaitable<T>
        (
            awaiter.OnCompleted,
            awaiter.UnsafeOnCompleted,
            () => awaiter.IsCompleted,
            awaiter.GetResult,
            tokenSource
        );
    }

    public static CadTaskAwaitable Create
    (
        ConfiguredValueTaskAwaitable.ConfiguredValueTaskAwaiter awaiter, CancellationTokenSource? tokenSource = null
    )
    {
        return new CadTaskAwaitable
        (
            awaiter.OnCompleted,
            awaiter.UnsafeOnCompleted,
            () => awaiter.IsCompleted,
            awaiter.GetResult,
            tokenSource
        );
    }

    public static CadTaskAwaitable<T> Create<T>
    (
        ConfiguredValueTaskAwaitable<T>.ConfiguredValueTaskAwaiter awaiter, CancellationTokenSource? tokenSource = null
    )
    {
        return new CadTaskAwaitable<T>
        (
            awaiter.OnCompleted,
            awaiter.UnsafeOnCompleted,
            () => awaiter.IsCompleted,
            awaiter.GetResult,
            tokenSource
        );
    }
}
