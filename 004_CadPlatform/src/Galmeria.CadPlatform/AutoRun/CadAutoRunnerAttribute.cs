using System;
using JetBrains.Annotations;

namespace Galmeria.CadPlatform.AutoRun
{
    /// <summary>
    /// Атрибут автоматически регистрирующий класс автозапуска в CAD.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    [MeansImplicitUse]
    [UsedImplicitly]
    public sealed class CadAutoRunnerAttribute : Attribute
    {
    }
}
