/*
 * Wraps a Task or ValueTask, with or without a result, in a CadTaskAwaitable so a CadTask method
 * can await it and attach a token source for the thread blocker. ConfigureAwait(false) keeps the
 * continuation off any captured context; the CadTask builder itself brings execution back to the
 * calling thread.
 */
namespace Galmeria.CadPlatform.Tasks;

public static class TaskExtensions
{
    public static CadTaskAwaitable ContinueOnCadThread(this Task task, CancellationTokenSource? tokenSource = null)
    {
        Guard.ThrowIf.Argument.IsNull(task);

        return CadTaskAwaitableFactory.Create(task.ConfigureAwait(false).GetAwaiter(), tokenSource);
    }

    public static CadTaskAwaitable<T> ContinueOnCadThread<T>(this Task<T> task,
        CancellationTokenSource? tokenSource = null)
    {
        Guard.ThrowIf.Argument.IsNull(task);

        return CadTaskAwaitableFactory.Create(task.ConfigureAwait(false).GetAwaiter(), tokenSource);
    }

    public static CadTaskAwaitable ContinueOnCadThread(this ValueTask task,
        CancellationTokenSource? tokenSource = null)
    {
        return CadTaskAwaitableFactory.Create(task.ConfigureAwait(false).GetAwaiter(), tokenSource);
    }

    public static CadTaskAwaitable<T> ContinueOnCadThread<T>(this ValueTask<T> task,
        CancellationTokenSource? tokenSource = null)
    {
        return CadTaskAwaitableFactory.Create(task.ConfigureAwait(false).GetAwaiter(), tokenSource);
    }
}
