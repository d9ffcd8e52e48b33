namespace Galmeria.Core.Container.LifetimeScopes;

/// <summary>
/// Тег области времени жизни открытого проекта.
/// </summary>
public interface IProjectLifetimeTag;
