/*
 * Builder for non-generic CadTask methods, chosen by the compiler through the AsyncMethodBuilder
 * attribute on CadTask. It delegates each call to a CadTaskMethodBuilder<T> over the
 * CadTaskNoResult placeholder, so the blocking loop and exception capture live in one place, and
 * its Task is that inner generic task seen as its CadTask base.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security;

namespace Galmeria.CadPlatform.Tasks;

[DebuggerStepThrough]
public sealed partial class CadTaskMethodBuilder
{
    /// <summary>
    /// Created with the builder, so Task is available as soon as the compiler constructs this
    /// object.
    /// </summary>
    private readonly CadTaskMethodBuilder<CadTaskNoResult> _implementation = new();

    public static CadTaskMethodBuilder Create()
    {
        return new CadTaskMethodBuilder();
    }

    public void SetResult()
    {
        // Stores the placeholder's default value, since a method without a result has nothing else
        // to store.
        _implementation.SetResult(default);
    }

    public void SetException(Exception exception)
    {
        Guard.ThrowIf.Argument.IsNull(exception);

        _implementation.SetException(exception);
    }

    public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
    {
        Guard.ThrowIf.Argument.IsNull(stateMachine);

        _implementation.Start(ref stateMachine);
    }

    public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
        where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
    {
        Guard.ThrowIf.Argument.IsNull(awaiter);
        Guard.ThrowIf.Argument.IsNull(stateMachine);

        _implementation.AwaitOnCompleted(ref awaiter, ref stateMachine);
    }

    [SecuritySafeCritical]
    public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
        where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
    {
        Guard.ThrowIf.Argument.IsNull(awaiter);
        Guard.ThrowIf.Argument.IsNull(stateMachine);

        _implementation.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public CadTask Task => _implementation.Task;

    /// <summary>
    /// Forwarded, although the inner builder ignores it.
    /// </summary>
    public void SetStateMachine(IAsyncStateMachine stateMachine)
    {
        _implementation.SetStateMachine(stateMachine);
    }
}
