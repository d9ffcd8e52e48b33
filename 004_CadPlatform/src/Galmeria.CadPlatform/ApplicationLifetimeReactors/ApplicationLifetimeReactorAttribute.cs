using System;
using JetBrains.Annotations;

namespace Galmeria.CadPlatform.ApplicationLifetimeReactors
{
    /// <summary>
    /// Атрибут, автоматически регистрирующий класс в <see cref="IApplicationLifetimeReactor"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    [MeansImplicitUse]
    [UsedImplicitly]
    public sealed class ApplicationLifetimeReactorAttribute : Attribute
    {
    }
}
