using Galmeria.CadInterop.Objects.Primitives;
using Galmeria.CadInterop.Services;

namespace Galmeria.CadPlatform.Drawing
{
    /// <summary>
    /// Загружает <see cref="LineType"/> в активности.
    /// </summary>
    public interface IConcurrentLineTypeLoader
    {
        /// <summary>
        /// Попытаться загрузить типы линий в активный документ.
        /// </summary>
        bool TryLoadLineTypes(CadDatabaseCookie database, OpenCadObjectService openObjectService);

        /// <summary>
        /// Выгрузить все типы линий из активного документа.
        /// </summary>
        void UnloadLineTypes(CadDatabaseId databaseId);
    }
}
