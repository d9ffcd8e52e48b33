/*
 * Filters the type list to types that declare the attribute directly, not through inheritance.
 */
namespace Galmeria.Core.Container;

internal sealed class GalmeriaTypesProvider(IReadOnlyList<Type> types) : IGalmeriaTypesProvider
{
    public IEnumerable<Type> TypesWithAttribute<TAttribute>() where TAttribute : Attribute =>
        types.Where(static type => type.IsDefined(typeof(TAttribute), false));
}
