namespace Galmeria.Core.Container.Registration;

/// <summary>
/// Новый экземпляр класса на каждый запрос.
/// </summary>
public sealed class PerRequestRegistration<TTag>(Type implementationType) : IRegistration<TTag>
{
    public Type ImplementationType { get; } = implementationType;
}
