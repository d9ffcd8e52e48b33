namespace Galmeria.Core.Container.Registration;

/// <summary>
/// Регистрация класса в области с тегом <typeparamref name="TTag"/>.
/// </summary>
public interface IRegistration<out TTag>
{
    Type ImplementationType { get; }
}
