using Galmeria.CadInterop.Jiging;
using Galmeria.CadInterop.Objects;

namespace Galmeria.CadPlatform.Jiging
{
    /// <summary>
    /// Обертка над <see cref="Galmeria.CadInterop.Jiging.IJig{T}"/>.
    /// </summary>
    public interface IJigWrapper
    {
        /// <summary>
        /// Создает для <paramref name="jig"/> обертку.
        /// Обертка предназначена для выполнения действий до и после вызова методов <paramref name="jig"/>.
        /// </summary>
        /// <param name="jig">Целевой экземпляр <see cref="Galmeria.CadInterop.Jiging.IJig{T}"/>.</param>
        /// <typeparam name="T">Макет объекта <see cref="IJig{T}.Append()"/>.</typeparam>
        IJig<T> Wrap<T>(Galmeria.CadInterop.Jiging.IJig<T> jig)
            where T : class, ICadDbEntity;
    }
}
