namespace Galmeria.CadPlatform.Reactors.ObjectReactors
{
    /// <summary>
    /// Per-object notifications. Objects arrive only as read-only views, so handlers cannot modify
    /// them through these parameters. Copied passes two snapshots, one from the old context and one
    /// from the new. Cancelled and ModifyUndone are separate events and must not be merged.
    /// Unappended and Reappended form a pair, so state dropped on the first may need restoring on
    /// the second. Goodbye is the last call that still receives the object. ObjectClosed receives
    /// only an ObjectId, so any object data must be fetched again by id.
    /// </summary>
    public interface IDbObjectReactor
    {
        /// <summary>
        /// Вызывается после отмены модификации объекта.
        /// </summary>
        /// <param name="cadEnvironment"></param>
        /// <param name="dbObject">Модифицированный объект</param>
        void Cancelled(CadEnvironment cadEnvironment, ICadDbObjectReadOnly dbObject);

        /// <summary>
        /// Вызывается после проецирования объекта в другой контекст
        /// </summary>
        /// <param name="cadEnvironment"></param>
        /// <param name="dbObject"> Слепок объекта в старом контексте</param>
        /// <param name="newObject"> Слепок объекта в новом контексте</param>
        void Copied(CadEnvironment cadEnvironment, ICadDbObjectReadOnly dbObject, ICadDbObjectReadOnly newObject);

        /// <summary>
        /// Вызывается после удаления объекта
        /// </summary>
        /// <param name="cadEnvironment"></param>
        /// <param name="dbObject">Объект, который удаляется</param>
        /// <param name="erased">Истина - объект удаляется, ложь - объект воскресает из мертвых</param>
        void Erased(CadEnvironment cadEnvironment, ICadDbObjectReadOnly dbObject, bool erased);

        /// <summary>
        /// Вызывается перед удалением объекта из базы данных.
        /// </summary>
        /// <param name="cadEnvironment"></param>
        /// <param name="dbObject"></param>
        void Goodbye(CadEnvironment cadEnvironment, ICadDbObjectReadOnly dbObject);

        /// <summary>
        /// Вызывается при открытии объекта для модификации
        /// </summary>
        /// <param name="cadEnvironment"></param>
        /// <param name="dbObject"></param>
        void OpenedForModify(CadEnvironment cadEnvironment, ICadDbObjectReadOnly dbObject);

        /// <summary>
        /// Вызывается после модификации объекта;
        /// </summary>
        /// <param name="cadEnvironment"></param>
        /// <param name="dbObject"></param>
        void Modified(CadEnvironment cadEnvironment, ICadDbObjectReadOnly dbObject);

        /// <summary>
        /// Вызывается после модификации подобъекта
        /// </summary>
        /// <param name="cadEnvironment"></param>
        /// <param name="dbObject"></param>
        void SubObjModified(CadEnvironment cadEnvironment, ICadDbObjectReadOnly dbObject);

        /// <summary>
        /// Вызывается при отмене изменений
        /// </summary>
        /// <param name="cadEnvironment"></param>
        /// <param name="dbObject"></param>
        void ModifyUndone(CadEnvironment cadEnvironment, ICadDbObjectReadOnly dbObject);

        /// <summary>
        /// Вызывается после модификации связанной с объектом расширенной информации (XDATA).
        /// </summary>
        /// <param name="cadEnvironment"></param>
        /// <param name="dbObject"></param>
        void ModifiedXData(CadEnvironment cadEnvironment, ICadDbObjectReadOnly dbObject);

        /// <summary>
        /// Вызывается при удалении объекта из owner'а
        /// </summary>
        /// <param name="cadEnvironment"></param>
        /// <param name="dbObject"></param>
        void Unappended(CadEnvironment cadEnvironment, ICadDbObjectReadOnly dbObject);

        /// <summary>
        /// Вызывается при возвращении объекта в owner'а
        /// </summary>
        /// <param name="cadEnvironment"></param>
        /// <param name="dbObject"></param>
        void Reappended(CadEnvironment cadEnvironment, ICadDbObjectReadOnly dbObject);

        /// <summary>
        /// Вызывается после закрытия(CLOSE) всех ссылок на объект.
        /// </summary>
        /// <param name="cadEnvironment"></param>
        /// <param name="id"></param>
        void ObjectClosed(CadEnvironment cadEnvironment, ObjectId id);
    }
}
