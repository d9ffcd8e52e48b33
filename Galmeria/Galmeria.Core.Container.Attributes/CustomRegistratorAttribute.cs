namespace Galmeria.Core.Container.Attributes;

/// <summary>
/// Класс, реализующий <see cref="ICustomRegistrator{TTag}"/>, регистрации которого добавляются в контейнер.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class CustomRegistratorAttribute : Attribute;
