using Galmeria.Core.Container.Registration;

namespace Galmeria.Core.Container;

/// <summary>
/// Добавляет в область с тегом <typeparamref name="TTag"/> регистрации, которые не выразить атрибутом.
/// </summary>
public interface ICustomRegistrator<TTag>
{
    IReadOnlyList<IRegistration<TTag>> GetRegistrations(IGalmeriaTypesProvider typesProvider);
}
