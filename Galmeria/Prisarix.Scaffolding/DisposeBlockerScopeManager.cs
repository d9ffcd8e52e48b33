/*
 * Each call opens a scope that holds off disposal, a single disposal mark is allowed, and a task
 * completes once disposal is marked and no scope remains open. The counter, the flag and the
 * completion change only under one lock.
 */
namespace Prisarix.Scaffolding;

/// <summary>
/// Не даёт освободить объект, пока идут его вызовы, и отвергает вызовы после освобождения.
/// </summary>
public sealed class DisposeBlockerScopeManager
{
    private readonly object _lock = new();
    /// <summary>
    /// Continuations run asynchronously, so awaiting code does not run inside SetResult while the
    /// lock is held.
    /// </summary>
    private readonly TaskCompletionSource _allScopesCompleted = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private int _activeScopes;
    private bool _disposed;

    /// <summary>
    /// Отмечает объект освобождённым; ложно, если он уже был отмечен.
    /// </summary>
    public bool TryMarkDisposed()
    {
        lock (_lock)
        {
            if (_disposed)
            {
                return false;
            }

            _disposed = true;
            // With no open scopes, waiters are released at once; otherwise the last EndScope
            // releases them.
            if (_activeScopes == 0)
            {
                _allScopesCompleted.SetResult();
            }

            return true;
        }
    }

    public Task WaitForAllScopesToCompleteAsync() => _allScopesCompleted.Task;

    /// <exception cref="ObjectDisposedException">Объект уже освобождён.</exception>
    public IDisposable BeginDisposeBlockerScopeOrThrow()
    {
        lock (_lock)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            _activeScopes++;
            return new Scope(this);
        }
    }

    private void EndScope()
    {
        lock (_lock)
        {
            // Example: with two scopes open, TryMarkDisposed is called; the first end leaves one
            // scope, and the second reaches zero and completes the task.
            if (--_activeScopes == 0 && _disposed)
            {
                _allScopesCompleted.SetResult();
            }
        }
    }

    private sealed class Scope(DisposeBlockerScopeManager manager) : IDisposable
    {
        private int _ended;

        public void Dispose()
        {
            // A repeated Dispose does nothing, so each scope decrements the counter once.
            if (Interlocked.Exchange(ref _ended, 1) == 0)
            {
                manager.EndScope();
            }
        }
    }
}
