namespace Galmeria.CadPlatform.Reactors
{
    /// <summary>
    /// Маркер для поиска всех данных с реактивной функциональностью
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CadReactorAttribute : Attribute { }
}
