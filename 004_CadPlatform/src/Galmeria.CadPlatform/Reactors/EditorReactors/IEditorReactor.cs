namespace Galmeria.CadPlatform.Reactors.EditorReactors;

/// <summary>
/// Command, file, database and deep-clone notifications. interName is nullable in all four command
/// callbacks, so handlers must accept null. In BeginSave and SaveComplete, isAutoSave is a bool:
/// true means an automatic save. SaveComplete's actualName can differ from BeginSave's
/// intendedName, so match saves by database, not by name. A new database without a file read
/// arrives through DatabaseConstructed, and an opened file through EndDwgOpen with its filename.
/// Database content is not yet loaded at InitialDwgFileOpenComplete. Only BeginDeepClone receives
/// the target database. AbortDeepClone and EndDeepClone get only the id mapping, so any clone state
/// needed later must be keyed by that mapping.
/// </summary>
public interface IEditorReactor
{
    /// <summary>
    /// Вызывается до начала задачи
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="interName">Интернациональное имя команды, которая сейчас начнется.</param>
    void CommandWillStart(CadEnvironment cadEnvironment, string? interName);

    /// <summary>
    /// Вызывается после финиширования задачи
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="interName"></param>
    void CommandEnded(CadEnvironment cadEnvironment, string? interName);

    /// <summary>
    /// Вызывается после отмены задачи
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="interName"></param>
    void CommandCanceled(CadEnvironment cadEnvironment, string? interName);

    /// <summary>
    /// Вызывается после сбоя задачи
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="interName"></param>
    void CommandFailed(CadEnvironment cadEnvironment, string? interName);

    /// <summary>
    /// Вызывается после окончания открытия файла
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="filename"></param>
    /// <param name="database"></param>
    void EndDwgOpen(CadEnvironment cadEnvironment, string filename, CadDatabaseCookie database);

    /// <summary>
    /// Вызывается перед началом сохранения файла
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="database"></param>
    /// <param name="intendedName">Имя, под которым производится сохранение.</param>
    /// <param name="isAutoSave">Равно ненулю, если системой производится автоматическое сохранение файла, и равно нулю - в противном случае. </param>
    void BeginSave(CadEnvironment cadEnvironment, CadDatabaseCookie database, string intendedName, bool isAutoSave);

    /// <summary>
    /// Вызывается перед уничтожением базы данных
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="database"></param>
    void DatabaseToBeDestroyed(CadEnvironment cadEnvironment, CadDatabaseCookie database);

    /// <summary>
    /// Вызывается после создания нового файла без формирования задачи чтения файла.
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="database"></param>
    void DatabaseConstructed(CadEnvironment cadEnvironment, CadDatabaseCookie database);

    /// <summary>
    /// Вызывается после успешного сохранения файла
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="database"></param>
    /// <param name="actualName">Имя, фактически использованное при осуществлении сохранения. Может не совпадать с предполагаемым именем.</param>
    /// <param name="isAutoSave">Равно ненулю, если системой производится автоматическое сохранение файла, и равно нулю - в противном случае</param>
    void SaveComplete(CadEnvironment cadEnvironment, CadDatabaseCookie database, string actualName, bool isAutoSave);

    /// <summary>
    /// Вызывается перед обработкой команды <see cref="CADCommandsIdentifiers.Quit"/>
    /// </summary>
    /// <param name="cadEnvironment"></param>
    void BeginQuit(CadEnvironment cadEnvironment);

    /// <summary>
    /// Вызывается после загрузки шаблона новорожденной базы данных но перед загрузкой ее содержимого.
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="database"></param>
    void InitialDwgFileOpenComplete(CadEnvironment cadEnvironment, CadDatabaseCookie database);

    /// <summary>
    /// Вызывается перед началом клонирования примитива.
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="databaseTo">База данных, в которую производится клонирование.</param>
    /// <param name="idMapping">Маппинг глубокого клонирования</param>
    void BeginDeepClone(CadEnvironment cadEnvironment, CadDatabaseCookie databaseTo, DbIdMappingCookie idMapping);

    /// <summary>
    /// Вызывается в случае прекращения работы процесса глубокого клонирования из-за возникшей ошибки.
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="idMapping">Маппинг глубокого клонирования</param>
    void AbortDeepClone(CadEnvironment cadEnvironment, DbIdMappingCookie idMapping);

    /// <summary>
    /// Вызывается после окончания процесса глубокого клонирования.
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="idMapping">Маппинг глубокого клонирования</param>
    void EndDeepClone(CadEnvironment cadEnvironment, DbIdMappingCookie idMapping);
}
