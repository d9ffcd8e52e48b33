/*
 * Starts the plug-in, opens a project on a fresh temporary folder, and checks that the project
 * scope reports that folder and has a checkout handler registered.
 */
using Autofac;
using Galmeria.Core.Container.ProjectScope;
using Galmeria.RepositoryCommands.Base;
using Galmeria.RepositoryCommands.Handlers.Base;
using Galmeria.RepositoryCommands.VCS.Content;

namespace Galmeria.Tests;

public sealed class StartTests
{
    [Fact]
    public async Task OpenedProjectScopeGivesTheProjectFolder()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        await using var plugin = new GalmeriaPlugin();
        plugin.Initialize();

        // Disposed before the plug-in, because await using releases in reverse order.
        await using var project = plugin.OpenProject(folder);

        Assert.Equal(folder, project.Resolve<IProjectLocation>().Directory);
        Assert.True(project.IsRegistered<IConcurrentRepositoryCommandHandler<EmptyOutput, CheckoutCommand>>());
    }
}
