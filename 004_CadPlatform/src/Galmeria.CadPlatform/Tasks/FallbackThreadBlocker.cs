/*
 * Waits by sleeping 100 ms per call and ignores interrupts, so a finished step is noticed up to
 * that long late.
 */
namespace Galmeria.CadPlatform.Tasks;

internal sealed class FallbackThreadBlocker : IThreadBlocker
{
    private const int FallbackThreadDelayInMilliseconds = 100;

    public void Interrupt()
    {
        // ignore everything
    }

    public void BlockThread(CancellationTokenSource tokenSource)
    {
        Thread.Sleep(FallbackThreadDelayInMilliseconds);
    }
}
