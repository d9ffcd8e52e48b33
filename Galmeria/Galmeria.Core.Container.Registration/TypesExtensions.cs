/*
 * Checks lazily that each type implements TService. A null sequence throws at once, but a type
 * that does not implement it throws only when the result is enumerated.
 */
namespace Galmeria.Core.Container.Registration;

public static class TypesExtensions
{
    /// <summary>
    /// Проверяет, что каждый тип реализует <typeparamref name="TService"/>.
    /// </summary>
    public static IEnumerable<Type> ThrowIfNotAssignableTo<TService>(this IEnumerable<Type> types)
    {
        Guard.ThrowIf.Argument.IsNull(types);

        return types.Select(static type => typeof(TService).IsAssignableFrom(type)
            ? type
            : throw new InvalidOperationException($"{type} does not implement {typeof(TService)}"));
    }
}
