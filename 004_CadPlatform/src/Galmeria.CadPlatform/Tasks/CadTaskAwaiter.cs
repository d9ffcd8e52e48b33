/*
 * Awaiters for CadTask that report completion at once, because a CadTask method has already run to
 * its end before its task is returned. GetResult rethrows a stored failure through
 * ExceptionDispatchInfo, keeping the original stack trace, or otherwise returns the stored result.
 */
using System.Runtime.CompilerServices;

namespace Galmeria.CadPlatform.Tasks;

public struct CadTaskAwaiter<T> : INotifyCompletion
{
    private readonly CadTask<T> _task;

    public CadTaskAwaiter(CadTask<T> task)
    {
        Guard.ThrowIf.Argument.IsNull(task);

        _task = task;
    }

    public T GetResult()
    {
        if (_task.Status == CadTaskStatus.Failed) _task.GetException().Throw();

        return _task.Result;
    }

    /// <summary>
    /// Always true, so the compiler's await code goes straight to GetResult.
    /// </summary>
    public bool IsCompleted => true;

    public void OnCompleted(Action? continuation)
    {
        if (continuation is not null) continuation();
    }
}

public struct CadTaskAwaiter : INotifyCompletion
{
    private readonly CadTask _task;

    public CadTaskAwaiter(CadTask task)
    {
        Guard.ThrowIf.Argument.IsNull(task);

        _task = task;
    }

    public void GetResult()
    {
        if (_task.Status == CadTaskStatus.Failed) _task.GetException().Throw();
    }

    public bool IsCompleted => true;

    public void OnCompleted(Action? continuation)
    {
        if (continuation is not null) continuation();
    }
}
