namespace Galmeria.Core.Container.Attributes;

/// <summary>
/// Один экземпляр класса на время жизни области, помеченной тегом <paramref name="lifetimeScope"/>.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class InstancePerMatchingLifetimeScopeAttribute(Type lifetimeScope) : Attribute
{
    public Type LifetimeScope { get; } = lifetimeScope;
}
