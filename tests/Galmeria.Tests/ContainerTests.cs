/*
 * Checks lifetimes in the plug-in's Autofac container. Services resolved from one open project are
 * shared within it but not between two projects. Classes marked with CadContextMenuHandler are
 * found by assembly scanning and registered as IEditorUIContextMenu, resolvable both singly, with
 * a new instance per resolve, and as a list.
 */
using Autofac;
using Galmeria.CadPlatform;
using Galmeria.CadPlatform.MenuCommands;
using Galmeria.CadPlatform.MenuCommands.Attributes;
using Galmeria.CadInterop.EditorContextMenu;
using Galmeria.Core.Container;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository;
using Prisarix.Common.Logging;

namespace Galmeria.Tests;

public sealed class ContainerTests
{
    [Fact]
    public async Task ProjectServicesAreSharedWithinAProjectAndSeparateAcrossProjects()
    {
        await using var plugin = new GalmeriaPlugin();
        plugin.Initialize();
        // Two separate temporary folders make two distinct projects.
        await using var first = plugin.OpenProject(Directory.CreateTempSubdirectory().FullName);
        await using var second = plugin.OpenProject(Directory.CreateTempSubdirectory().FullName);

        Assert.Same(first.Resolve<IConcurrentRepository>(), first.Resolve<IConcurrentRepository>());
        Assert.NotSame(first.Resolve<IConcurrentRepository>(), second.Resolve<IConcurrentRepository>());
    }

    [Fact]
    public async Task CustomRegistratorRegistersAttributedTypesPerRequestInAList()
    {
        await using var container = GalmeriaContainerBuilder.Build(
            [typeof(CadContextMenuHandlerRegistrator).Assembly, typeof(ContainerTests).Assembly],
            new SerilogLogger(Serilog.Core.Logger.None));
        await using var application = container.BeginLifetimeScope(typeof(IApplicationLifetimeTag));

        var menus = application.Resolve<IReadOnlyList<IEditorUIContextMenu>>();

        Assert.IsType<TestContextMenu>(Assert.Single(menus));
        // A different instance on each resolve shows that the registration is per dependency
        // rather than shared in the application scope.
        Assert.NotSame(menus[0], application.Resolve<IEditorUIContextMenu>());
    }
}

/// <summary>
/// Exists only to be found by the attribute scan; its members are never called, so they throw.
/// </summary>
[CadContextMenuHandler]
internal sealed class TestContextMenu : IEditorUIContextMenu
{
    public IContextMenu GetMenuContextForActualSelectionSet(CadEnvironment cadEnvironment) =>
        throw new NotSupportedException();

    public void OnCommand(CadEnvironment cadEnvironment, uint cmdIndex) => throw new NotSupportedException();
}
