using Galmeria.CadInterop.Objects.Primitives;
using Galmeria.CadInterop.Services;
using Galmeria.CadPlatform.Cookies;
using JetBrains.Annotations;

namespace Galmeria.CadPlatform.CadObjectInheritors
{
    /// <summary>
    /// Обработчик обращения к базе данных.
    /// </summary>
    [PublicAPI]
    public interface IEntityDatabaseProvider
    {
        /// <summary>
        /// Возвращает <see cref="CadDatabaseCookie"/> базы данных, где находится объект.
        /// Если объект не привязан к базе данных <see cref="ICadDatabaseObject"/>, возвращает текущую рабочую базу
        /// данных документа.
        /// </summary>
        /// <param name="openCadObjectService">Сервис открытия кад объекта по идентификатору.</param>
        CadDatabaseCookie GetDatabase(OpenCadObjectService openCadObjectService);
    }
}
