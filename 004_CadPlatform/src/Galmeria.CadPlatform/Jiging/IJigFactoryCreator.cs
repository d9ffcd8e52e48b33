namespace Galmeria.CadPlatform.Jiging
{
    /// <summary>
    /// Создатель <see cref="JigFactory"/>.
    /// </summary>
    public interface IJigFactoryCreator
    {
        /// <summary>
        /// Создает экземпляр класс <see cref="JigFactory"/>.
        /// </summary>
        /// <param name="innerJigFactory">Целевой экземпляр <see cref="Galmeria.CadInterop.Jiging.JigFactory"/>.</param>
        JigFactory Create(Galmeria.CadInterop.Jiging.JigFactory innerJigFactory);
    }
}
