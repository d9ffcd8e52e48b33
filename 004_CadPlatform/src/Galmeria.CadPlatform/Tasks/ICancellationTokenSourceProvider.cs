/*
 * Exposes a cancellation token source for internal task code.
 */
namespace Galmeria.CadPlatform.Tasks;

internal interface ICancellationTokenSourceProvider
{
    CancellationTokenSource CancellationTokenSource { get; }
}
