namespace Galmeria.Core.Container;

/// <summary>
/// Типы сборок Galmeria, из которых строится контейнер.
/// </summary>
public interface IGalmeriaTypesProvider
{
    IEnumerable<Type> TypesWithAttribute<TAttribute>() where TAttribute : Attribute;
}
