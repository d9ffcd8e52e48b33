/*
 * Blocks a thread under a cancellation token source, and can interrupt that block.
 */
namespace Galmeria.CadPlatform.Tasks
{
    public interface IThreadBlocker
    {
        void Interrupt();
        
        void BlockThread(CancellationTokenSource tokenSource);
    }
}
