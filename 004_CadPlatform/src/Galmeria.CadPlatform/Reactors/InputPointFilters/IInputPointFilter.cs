/*
 * Processes an input point in the given environment and returns a filter result.
 */
namespace Galmeria.CadPlatform.Reactors.InputPointFilters;

public interface IInputPointFilter
{
    InputPointFilterResult ProcessInputPoint(CadEnvironment cadEnvironment, InputPointFilterParameters parameters);
}
