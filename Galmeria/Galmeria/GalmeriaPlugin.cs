using System.Reflection;
using Autofac;
using Galmeria.Core.Container;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.Core.Container.ProjectScope;
using Prisarix.Common.Logging;

namespace Galmeria;

/// <summary>
/// Точка входа модуля: CAD вызывает <see cref="Initialize"/> при загрузке модуля, <see cref="OpenProject"/> при
/// открытии проекта и <see cref="DisposeAsync"/> при выгрузке. Контейнер строится из сборок Galmeria*.dll,
/// лежащих рядом с модулем.
/// </summary>
public sealed class GalmeriaPlugin : IAsyncDisposable
{
    private IContainer? _container;
    private ILifetimeScope? _applicationScope;

    public void Initialize(Serilog.ILogger? logger = null)
    {
        var directory = Path.GetDirectoryName(typeof(GalmeriaPlugin).Assembly.Location)!;
        var assemblies = Directory.GetFiles(directory, "Galmeria*.dll")
            .Select(static file => Assembly.Load(AssemblyName.GetAssemblyName(file)));

        _container = GalmeriaContainerBuilder.Build(assemblies, new SerilogLogger(logger ?? Serilog.Log.Logger));
        _applicationScope = _container.BeginLifetimeScope(typeof(IApplicationLifetimeTag));
    }

    /// <summary>
    /// Открывает проект из папки <paramref name="directory"/>; проект закрывается освобождением области.
    /// </summary>
    public ILifetimeScope OpenProject(string directory)
    {
        Guard.ThrowIf.Argument.IsNull(directory);
        var applicationScope = _applicationScope ?? throw new InvalidOperationException("The plug-in is not initialized");

        var location = new ProjectLocation(Path.GetFullPath(directory));
        return applicationScope.BeginLifetimeScope(typeof(IProjectLifetimeTag),
            builder => builder.RegisterInstance<IProjectLocation>(location));
    }

    public async ValueTask DisposeAsync()
    {
        if (_applicationScope is not null)
        {
            await _applicationScope.DisposeAsync().ConfigureAwait(false);
        }

        if (_container is not null)
        {
            await _container.DisposeAsync().ConfigureAwait(false);
        }
    }
}
