using System;
using JetBrains.Annotations;

namespace Galmeria.CadPlatform.CadObjectInheritors.Attributes
{
    /// <summary>
    /// Атрибут, автоматически регистрирующий класс в <see cref="CadObjectInheritorAttributedRegistrar"/>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    [MeansImplicitUse]
    [UsedImplicitly]
    public sealed class CadDbObjectInheritorAttribute : Attribute
    {
    }
}
