namespace Galmeria.Core.Container.LifetimeScopes;

/// <summary>
/// Тег области времени жизни приложения (от загрузки модуля в CAD до его выгрузки).
/// </summary>
public interface IApplicationLifetimeTag;
