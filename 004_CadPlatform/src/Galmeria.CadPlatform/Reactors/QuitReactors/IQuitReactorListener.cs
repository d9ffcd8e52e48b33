/*
 * Answers asynchronously whether quitting may proceed.
 */
namespace Galmeria.CadPlatform.Reactors.QuitReactors;

public interface IQuitReactorListener
{
    Task<bool> IsQuitAvailableAsync();
}
