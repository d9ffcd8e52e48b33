namespace Prisarix.Scaffolding;

/// <summary>
/// Освобождает управляемые ресурсы наследника один раз, при первом <see cref="DisposeAsync"/>.
/// </summary>
public abstract class BaseDisposableAsync : IAsyncDisposable
{
    private int _disposed;

    public async ValueTask DisposeAsync()
    {
        if (Interlocked.Exchange(ref _disposed, 1) == 0)
        {
            await FreeManagedResourcesAsync().ConfigureAwait(false);
        }

        GC.SuppressFinalize(this);
    }

    protected virtual ValueTask FreeManagedResourcesAsync() => ValueTask.CompletedTask;
}
