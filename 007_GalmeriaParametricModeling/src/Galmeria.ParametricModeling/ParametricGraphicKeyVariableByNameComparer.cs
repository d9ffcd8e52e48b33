/*
 * Orders key variables by name using ordinal, culture-independent string comparison, which key
 * construction uses for sorting.
 */
namespace Galmeria.ParametricModeling;

internal sealed class ParametricGraphicKeyVariableByNameComparer
    : IComparer<ParametricGraphicKeyVariable>
{
    public int Compare(
        ParametricGraphicKeyVariable left,
        ParametricGraphicKeyVariable right)
    {
        return string.Compare(left.Name, right.Name, StringComparison.Ordinal);
    }
}
