using Galmeria.CadInterop.Objects.Primitives;
using Galmeria.CadInterop.Services;
using Galmeria.CadPlatform.CadObjectInheritors;
using JetBrains.Annotations;

namespace Galmeria.CadPlatform.Drawing
{
    /// <summary>
    /// Конвертирует <see cref="TextStyle"/> в <see cref="ObjectId"/> в активности.
    /// </summary>
    public interface IConcurrentTextStyleConverter
    {
        /// <summary>
        /// Конвертирует <see cref="TextStyle"/> в <see cref="ObjectId"/>.
        /// </summary>
        /// <param name="databaseProvider">Провайдер базы данных.</param>
        /// <param name="openCadObjectService">Сервис открытия объекта по идентификатору.</param>
        /// <param name="textStyle">Стиль текста.</param>
        /// <returns>Идентификатор объекта.</returns>
        [MustUseReturnValue]
        ObjectId Convert(
            IEntityDatabaseProvider databaseProvider,
            OpenCadObjectService openCadObjectService,
            TextStyle textStyle);
    }
}
