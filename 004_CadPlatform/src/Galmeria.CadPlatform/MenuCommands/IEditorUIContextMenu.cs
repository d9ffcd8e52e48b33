using Galmeria.CadInterop.EditorContextMenu;

namespace Galmeria.CadPlatform.MenuCommands
{
    /// <summary>
    /// Предоставляет контекстные меню, специализированные для активных объектов.
    /// </summary>
    public interface IEditorUIContextMenu
    {
        /// <summary>
        /// Возвращает кадр всплывающего меню, содержащего кадры из предоставленных расширяемых объектов в выбранном
        /// наборе.
        /// </summary>
        IContextMenu GetMenuContextForActualSelectionSet(CadEnvironment cadEnvironment);
        
        /// <summary>
        /// Извлекает индекс выбранного объекта, где хотя бы один расширяемый объект реализует
        /// IAcRxCContextMenuExtension и добавил кадр в меню.
        /// </summary>
        /// <param name="cadEnvironment">Cad окружение.</param>
        /// <param name="cmdIndex">Сквозной индекс команд, возвращенный из всех IAcRxCContextMenuExtension.</param>
        void OnCommand(CadEnvironment cadEnvironment, uint cmdIndex);
    }
}
