namespace Galmeria.Interceptors;

/// <summary>
/// Прокси-класс перехватчика (<c>CallLoggerFor…</c>, <c>GuardFromConcurrentDisposeFor…</c>): контейнер оборачивает
/// им экземпляр класса, имя которого стоит после префикса.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class InterceptorProxyClassAttribute : Attribute;
