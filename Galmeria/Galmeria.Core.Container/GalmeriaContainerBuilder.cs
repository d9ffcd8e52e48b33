/*
 * Builds the Autofac container from attributes on the types of the given assemblies. Classes
 * marked InstancePerMatchingLifetimeScope are registered under their interfaces, with one instance
 * per scope carrying the given tag. Classes marked CustomRegistrator are instantiated and asked
 * for further registrations, and those are created anew for each dependency. Every non-generic
 * registration from both paths goes through WrapInProxies. It finds generated proxy classes by
 * naming convention and, when any exist, replaces the resolved instance with a chain of proxies
 * that the scope disposes in place of the inner instance.
 */
using System.Reflection;
using Autofac;
using Autofac.Builder;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.Registration;
using Galmeria.Interceptors;
using Prisarix.Common.Logging;

namespace Galmeria.Core.Container;

/// <summary>
/// Строит контейнер Autofac по атрибутам классов сборок Galmeria.
/// </summary>
internal static class GalmeriaContainerBuilder
{
    // Внутренний прокси стоит первым: CallLogger журналирует и вызовы, отвергнутые после освобождения.
    private static readonly string[] ProxyPrefixes = ["GuardFromConcurrentDisposeFor", "CallLoggerFor"];

    public static IContainer Build(IEnumerable<Assembly> assemblies, ILogger logger)
    {
        // The type list is built once and reused by both attribute scans. Assembly.GetTypes throws
        // ReflectionTypeLoadException when any type fails to load, so one such assembly stops the
        // whole build.
        var typesProvider = new GalmeriaTypesProvider(assemblies.SelectMany(static a => a.GetTypes()).ToList());
        var builder = new ContainerBuilder();
        // Registered as an instance so that proxy constructors and services can resolve the same
        // logger.
        builder.RegisterInstance(logger);

        foreach (var type in typesProvider.TypesWithAttribute<InstancePerMatchingLifetimeScopeAttribute>())
        {
            var lifetimeScope = type.GetCustomAttribute<InstancePerMatchingLifetimeScopeAttribute>()!.LifetimeScope;
            // Open generic definitions are registered as generics and are not passed to
            // WrapInProxies.
            if (type.IsGenericTypeDefinition)
            {
                builder.RegisterGeneric(type).AsImplementedInterfaces().InstancePerMatchingLifetimeScope(lifetimeScope);
                continue;
            }

            WrapInProxies(builder.RegisterType(type).AsImplementedInterfaces()
                .InstancePerMatchingLifetimeScope(lifetimeScope), type);
        }

        foreach (var registratorType in typesProvider.TypesWithAttribute<CustomRegistratorAttribute>())
        {
            // A registrator needs a parameterless constructor, which may be non-public; Activator
            // throws otherwise.
            var registrator = Activator.CreateInstance(registratorType, nonPublic: true);
            // Single throws if the class implements no closed ICustomRegistrator<> or implements
            // more than one.
            var getRegistrations = registratorType.GetInterfaces()
                .Single(static i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICustomRegistrator<>))
                .GetMethod(nameof(ICustomRegistrator<object>.GetRegistrations))!;
            // The cast works because IRegistration is covariant in its tag, so a list of
            // IRegistration<SomeTag> converts for any reference-type tag. Only ImplementationType
            // is used here, and the registrations are per dependency rather than per tagged scope.
            var registrations = (IEnumerable<IRegistration<object>>)getRegistrations.Invoke(registrator, [typesProvider])!;

            foreach (var registration in registrations)
            {
                WrapInProxies(builder.RegisterType(registration.ImplementationType).AsImplementedInterfaces()
                    .InstancePerDependency(), registration.ImplementationType);
            }
        }

        return builder.Build();
    }

    /// <summary>
    /// Оборачивает экземпляр его прокси; освобождение идёт через внешний прокси, чтобы прокси видели его.
    /// </summary>
    private static void WrapInProxies(
        IRegistrationBuilder<object, ConcreteReflectionActivatorData, SingleRegistrationStyle> registration, Type type)
    {
        // For type Foo in namespace N, looks up N.GuardFromConcurrentDisposeForFoo and then
        // N.CallLoggerForFoo in Foo's assembly. Only names that exist and carry
        // InterceptorProxyClassAttribute directly are kept.
        var proxies = ProxyPrefixes
            .Select(prefix => type.Assembly.GetType($"{type.Namespace}.{prefix}{type.Name}"))
            .Where(static proxy => proxy?.IsDefined(typeof(InterceptorProxyClassAttribute), false) == true)
            .ToList();
        if (proxies.Count == 0)
        {
            return;
        }

        // ExternallyOwned stops Autofac from disposing the inner instance itself. Only the
        // outermost proxy is added to the resolving scope's disposer, and only if it is
        // IAsyncDisposable.
        registration.ExternallyOwned().OnActivating(e =>
        {
            // Aggregate wraps in ProxyPrefixes order, so the first proxy found wraps the instance
            // and the next wraps that. With both present the result is
            // CallLoggerForFoo(GuardFromConcurrentDisposeForFoo(instance)).
            var instance = proxies.Aggregate(e.Instance, (inner, proxy) => CreateProxy(proxy!, inner, e.Context));
            if (instance is IAsyncDisposable disposable)
            {
                e.Context.Resolve<ILifetimeScope>().Disposer.AddInstanceForAsyncDisposal(disposable);
            }

            // Consumers receive the outermost proxy instead of the raw instance.
            e.ReplaceInstance(instance);
        });
    }

    private static object CreateProxy(Type proxy, object instance, IComponentContext context)
    {
        // Expects exactly one non-public instance constructor. Each ILogger parameter gets the
        // resolved logger, and every other parameter gets the object being wrapped.
        var constructor = proxy.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).Single();
        var arguments = constructor.GetParameters()
            .Select(p => p.ParameterType == typeof(ILogger) ? context.Resolve<ILogger>() : instance)
            .ToArray();

        return constructor.Invoke(arguments);
    }
}
