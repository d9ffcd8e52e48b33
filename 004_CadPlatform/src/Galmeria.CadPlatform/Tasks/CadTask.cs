/*
 * A task type for async methods driven by CadTaskMethodBuilder. It carries only a result, a status
 * and a captured exception, with no completion signal, because the builder finishes the whole
 * method before handing the task out; awaiting goes through CadTaskAwaiter.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace Galmeria.CadPlatform.Tasks;

[AsyncMethodBuilder(typeof(CadTaskMethodBuilder<>))]
public sealed class CadTask<T> : CadTask
{
    internal T Result { get; set; } = default!;

    public new CadTaskAwaiter<T> GetAwaiter()
    {
        return new CadTaskAwaiter<T>(this);
    }
}

[AsyncMethodBuilder(typeof(CadTaskMethodBuilder))]
public class CadTask
{
    private ExceptionDispatchInfo? _exception;

    /// <summary>
    /// One shared instance, reused by every caller that asks for it.
    /// </summary>
    public static CadTask CompletedTask { get; } = new();

    public static CadTask<TResult> FromResult<TResult>(TResult result)
    {
        return new CadTask<TResult> { Result = result };
    }

    internal void SetException(ExceptionDispatchInfo exception)
    {
        Guard.ThrowIf.Argument.IsNull(exception);

        // The first exception recorded wins; later calls are ignored.
        if (_exception is null)
        {
            Status = CadTaskStatus.Failed;
            _exception = exception;
        }
    }

    internal CadTaskStatus Status { get; private set; }

    internal ExceptionDispatchInfo GetException()
    {
        Guard.ThrowIf.Field.IsNull(_exception);

        return _exception;
    }

    public CadTaskAwaiter GetAwaiter()
    {
        return new CadTaskAwaiter(this);
    }
}
