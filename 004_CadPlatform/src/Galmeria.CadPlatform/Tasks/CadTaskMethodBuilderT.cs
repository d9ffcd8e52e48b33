/*
 * Runs a CadTask<T> async method to completion on the thread that calls Start. Start calls
 * MoveNext; when the method pauses at an await, the registered continuation does not resume the
 * state machine but only marks the step finished and interrupts the current thread blocker, while
 * Start blocks until that happens and then calls MoveNext again on its own thread. SetResult or
 * SetException ends the loop.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;

namespace Galmeria.CadPlatform.Tasks;

[DebuggerStepThrough]
public sealed class CadTaskMethodBuilder<T>
{
    public static CadTaskMethodBuilder<T> Create()
    {
        return new CadTaskMethodBuilder<T>();
    }

    /// <summary>
    /// Volatile because the continuation writes these from whichever thread completes the awaited
    /// work, while Start reads them on the calling thread.
    /// </summary>
    private volatile IThreadBlocker? _currentThreadBlocker;
    private volatile bool _currentAsyncStepFinished;
    private volatile CancellationTokenSource? _currentAsyncStepCancellationTokenSource;

    private bool _asyncWorkFinished;

    public CadTask<T> Task { get; } = new();

    public void SetResult(T result)
    {
        Task.Result = result!;

        _asyncWorkFinished = true;
    }

    public void SetException(Exception exception)
    {
        Guard.ThrowIf.Argument.IsNull(exception);

        _asyncWorkFinished = true;
        Task.SetException(ExceptionDispatchInfo.Capture(exception));
    }

    public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
    {
        Guard.ThrowIf.Argument.IsNull(stateMachine);

        while (!_asyncWorkFinished)
        {
            // Reset before MoveNext, so a continuation that fires while MoveNext is still running
            // is not wiped out afterwards.
            _currentAsyncStepFinished = false;

            stateMachine.MoveNext();

            if (_asyncWorkFinished) break;

            // A fresh blocker for each paused step; without a configured factory the step is
            // polled by sleeping.
            var threadBlocker = CadTaskConfiguration.ThreadBlockerFactory?.Invoke() ?? new FallbackThreadBlocker();

            BlockThreadWithThreadBlocker(threadBlocker);
        }
    }

    public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
        where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
    {
        Guard.ThrowIf.Argument.IsNull(awaiter);

        if (awaiter is ICancellationTokenSourceProvider tokenSourceProvider)
            _currentAsyncStepCancellationTokenSource = tokenSourceProvider.CancellationTokenSource;

        awaiter.OnCompleted(() =>
        {
            _currentAsyncStepFinished = true;
            _currentAsyncStepCancellationTokenSource = null;
            _currentThreadBlocker?.Interrupt();
        });
    }

    [SecuritySafeCritical]
    public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
        where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
    {
        Guard.ThrowIf.Argument.IsNull(awaiter);

        if (awaiter is ICancellationTokenSourceProvider tokenSourceProvider)
            _currentAsyncStepCancellationTokenSource = tokenSourceProvider.CancellationTokenSource;

        awaiter.UnsafeOnCompleted(() =>
        {
            _currentAsyncStepFinished = true;
            _currentAsyncStepCancellationTokenSource = null;
            _currentThreadBlocker?.Interrupt();
        });
    }

    /// <summary>
    /// Nothing to do: the continuation never resumes the state machine, so it never needs a stored
    /// reference to it.
    /// </summary>
    public void SetStateMachine(IAsyncStateMachine stateMachine)
    {
        // not supported
    }

    private void BlockThreadWithThreadBlocker(IThreadBlocker threadBlocker)
    {
        _currentThreadBlocker = threadBlocker;

        // Loops because a blocker may return before the step finishes, as the fallback does after
        // each sleep; if the continuation already ran, no blocking happens at all.
        while (!_currentAsyncStepFinished)
            threadBlocker.BlockThread(_currentAsyncStepCancellationTokenSource);

        _currentThreadBlocker = null;
    }
}
