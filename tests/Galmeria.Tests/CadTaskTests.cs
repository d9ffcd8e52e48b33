/*
 * Tests CadTask, an awaitable that a plain thread can wait on synchronously. Each test starts an
 * async CadTask method and blocks on GetAwaiter().GetResult(), and the awaits inside use
 * ContinueOnCadThread, which the tests expect to resume on that waiting thread. The tests check
 * the result, the resuming thread, the order of nested awaits and how exceptions travel. The last
 * test installs a thread blocker through CadTaskConfiguration, and Dispose removes it again.
 */
using Galmeria.CadPlatform.Tasks;

namespace Galmeria.Tests;

public sealed class CadTaskTests : IDisposable
{
    [Fact]
    public void AsyncCadTaskReturnsItsResultAndResumesOnTheThreadThatAwaited()
    {
        var caller = Environment.CurrentManagedThreadId;

        // GetResult blocks this thread while Task.Run adds 2 + 3 on a pool thread; the assertions
        // then expect 5 and expect the code after the await to have run on this blocked thread,
        // not on the pool thread.
        var (result, resumedOn) = AddOnWorkerAsync(2, 3).GetAwaiter().GetResult();

        Assert.Equal(5, result);
        Assert.Equal(caller, resumedOn);
    }

    [Fact]
    public void NestedCadTasksRunToCompletion()
    {
        var steps = new List<string>();

        OuterAsync(steps).GetAwaiter().GetResult();

        // The order shows that InnerAsync ran to its return, and OuterAsync received 5, before
        // OuterAsync went on to its own await.
        Assert.Equal(["inner", "inner result 5", "outer"], steps);
    }

    [Fact]
    public void ExceptionSurfacesAtTheAwait()
    {
        Exception? caught = null;

        // CatchAsync awaits the failing task inside try, so the exception must surface at the
        // await to be caught and stored in caught.
        CatchAsync().GetAwaiter().GetResult();

        Assert.IsType<InvalidOperationException>(caught);
        // Waiting synchronously on the failing task, with no await in between, must rethrow the
        // same exception type from GetResult.
        Assert.Throws<InvalidOperationException>(() => FailAfterAwaitAsync().GetAwaiter().GetResult());
        return;

        async CadTask CatchAsync()
        {
            try
            {
                await FailAfterAwaitAsync();
            }
            catch (InvalidOperationException e)
            {
                caught = e;
            }
        }
    }

    [Fact]
    public void WaitingCallerIsBlockedByTheConfiguredThreadBlockerWhichCanCancel()
    {
        var blocker = new CancellingThreadBlocker();
        // The factory is static configuration, so it would stay in place for later tests if
        // Dispose did not clear it.
        CadTaskConfiguration.UseThreadBlocker(() => blocker);
        using var tokenSource = new CancellationTokenSource();

        var cancelled = WaitForeverAsync(tokenSource).GetAwaiter().GetResult();

        // cancelled being true means the cancellation raised by the blocker reached the await as
        // OperationCanceledException; the blocker must also have received the very token source
        // passed to ContinueOnCadThread, and Interrupt must have been called.
        Assert.True(cancelled);
        Assert.Same(tokenSource, blocker.TokenSource);
        Assert.True(blocker.Interrupted);
    }

    /// <summary>
    /// xUnit creates and disposes one instance of this class per test, so this reset runs after
    /// every test and a blocker installed by one test cannot reach the next.
    /// </summary>
    public void Dispose() => CadTaskConfiguration.ThreadBlockerFactory = null;

    private static async CadTask<(int, int)> AddOnWorkerAsync(int a, int b)
    {
        var sum = await Task.Run(() => a + b).ContinueOnCadThread();
        return (sum, Environment.CurrentManagedThreadId);
    }

    private static async CadTask OuterAsync(List<string> steps)
    {
        var result = await InnerAsync(steps);
        steps.Add($"inner result {result}");
        await Task.Delay(1).ContinueOnCadThread();
        steps.Add("outer");
    }

    private static async CadTask<int> InnerAsync(List<string> steps)
    {
        await Task.Delay(1).ContinueOnCadThread();
        steps.Add("inner");
        return 5;
    }

    private static async CadTask<int> FailAfterAwaitAsync()
    {
        await Task.Delay(1).ContinueOnCadThread();
        throw new InvalidOperationException("failed");
    }

    private static async CadTask<bool> WaitForeverAsync(CancellationTokenSource tokenSource)
    {
        try
        {
            // Task.Delay with an infinite timeout never ends by itself; only cancelling
            // tokenSource, which the blocker does, finishes it.
            await Task.Delay(Timeout.Infinite, tokenSource.Token).ContinueOnCadThread(tokenSource);
            return false;
        }
        catch (OperationCanceledException)
        {
            return true;
        }
    }

    /// <summary>
    /// Plays the CAD's message loop: the user cancels the awaited work while the caller waits.
    /// </summary>
    private sealed class CancellingThreadBlocker : IThreadBlocker
    {
        private readonly ManualResetEventSlim _interrupted = new();

        public CancellationTokenSource? TokenSource { get; private set; }

        public bool Interrupted => _interrupted.IsSet;

        public void Interrupt() => _interrupted.Set();

        /// <summary>
        /// Called with the token source from ContinueOnCadThread while the caller waits: it cancels
        /// the source at once and then waits until Interrupt is called. The 10 second limit keeps a
        /// missing Interrupt from hanging the test; in that case Interrupted stays false and the
        /// assertion fails.
        /// </summary>
        public void BlockThread(CancellationTokenSource tokenSource)
        {
            TokenSource = tokenSource;
            tokenSource.Cancel();
            _interrupted.Wait(TimeSpan.FromSeconds(10));
        }
    }
}
