namespace Galmeria.CadPlatform.MenuCommands.Attributes
{
    /// <summary>
    /// Атрибут, являющийся дескриптором данных, обрабатывающих контекстное меню Cad
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class CadContextMenuHandlerAttribute : Attribute { }
}
