namespace Galmeria.CadPlatform.Reactors.DocumentReactors;

/// <summary>
/// Document lifecycle notifications from the host. DocumentDestroyed receives only a file name, so
/// anything keyed by the document cookie has to be released in DocumentToBeDestroyed.
/// DocumentLockModeChanged also passes a reactor controller, a separate currentMode next to the
/// myPreviousMode/myCurrentMode pair, and the command name. Keep these apart when handling it.
/// DocumentActivationModified carries no document cookie, only the activation flag for the current
/// document.
/// </summary>
public interface IDocManagerReactor
{
    /// <summary>
    /// Поступило уведомление о создании документа
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="document"></param>
    void DocumentCreated(CadEnvironment cadEnvironment, CadDocumentCookie document);

    /// <summary>
    /// Поступило уведомление о предстоящем уничтожении документа
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="document"></param>
    void DocumentToBeDestroyed(CadEnvironment cadEnvironment, CadDocumentCookie document);

    /// <summary>
    /// Поступило уведомление о закрытии документа
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="fileName"></param>
    void DocumentDestroyed(CadEnvironment cadEnvironment, string fileName);

    /// <summary>
    /// Режим блокировки документа был изменен.
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="myPreviousMode"> Устаревший режим блокировки. </param>
    /// <param name="myCurrentMode"> Текущий режим блокировки. </param>
    void DocumentLockModeChanged(
        CadEnvironment cadEnvironment,
        IDocManagerReactorController reactorController,
        CadDocumentCookie document,
        DocLockMode myPreviousMode,
        DocLockMode myCurrentMode,
        DocLockMode currentMode,
        string commandName);

    /// <summary>
    /// Документ собирается быть активированным. Это и DocumentActivated не обрабатывайте одинаково .
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="documentActivating"></param>
    void DocumentToBeActivated(CadEnvironment cadEnvironment, CadDocumentCookie documentActivating);

    /// <summary>
    /// Поступило уведомление о том, что данный ранее активированный документ скоро будет деактивирован
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="documentActivated"></param>
    void DocumentToBeDeactivated(CadEnvironment cadEnvironment, CadDocumentCookie documentActivated);

    /// <summary>
    /// Свойства активации текущего документа меняются.
    /// </summary>
    /// <param name="activation">true — активен, false — неактивен.</param>
    void DocumentActivationModified(CadEnvironment cadEnvironment, bool activation);
    
    /// <summary>
    /// Поступило уведомление о том, что данный документ будет активен
    /// </summary>
    /// <param name="cadEnvironment"></param>
    /// <param name="document"></param>
    void DocumentActivated(CadEnvironment cadEnvironment, CadDocumentCookie document);
}
