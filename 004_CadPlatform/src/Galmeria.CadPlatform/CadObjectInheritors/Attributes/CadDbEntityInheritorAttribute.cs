namespace Galmeria.CadPlatform.CadObjectInheritors.Attributes
{
    /// <summary>
    /// Атрибут для определения дополнительных данных конкретного представителя CadDbEntity, таких как типа данных обработки конкретного объекта контекстным меню
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class CadDbEntityInheritorAttribute : Attribute
    {
        /// <summary>
        /// Конструктор атрибута, содержащего информацию о типах обработчиков данных контекстным меню
        /// </summary>
        /// <param name="menuHandlers">Типы данных, обрабатывающих контекстное меню</param>
        public CadDbEntityInheritorAttribute(params Type[] menuHandlers)
        {
            // params lets callers pass no handlers, which gives an empty list; only an explicit
            // null array is rejected. Because Inherited is false, subclasses need their own
            // attribute.
            Guard.ThrowIf.Argument.IsNull(menuHandlers);

            MenuHandlers = menuHandlers;
        }

        /// <summary>
        /// Типы данных, обрабатывающих контекстное меню
        /// </summary>
        public IReadOnlyList<Type> MenuHandlers { get; }
    }
}
