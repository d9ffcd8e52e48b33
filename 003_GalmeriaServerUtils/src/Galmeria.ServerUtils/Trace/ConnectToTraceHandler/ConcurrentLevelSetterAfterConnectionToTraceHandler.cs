/*
 * Copies the current level of the victim instance onto the instance that connected to it, and
 * clears the target's level when the victim has none.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData.Levels;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;

namespace Galmeria.ServerUtils.Trace.ConnectToTraceHandler;
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentLevelSetterAfterConnectionToTraceHandler : IConcurrentConnectionToTraceHandler
{
    public void Handle(RepositoryWriteAccess writeAccess, ProductInstanceId instanceThatConnectedId, InstanceId victimId)
    {
        // The victim's InstanceId is wrapped as a ProductInstanceId and used as the source, while
        // the connecting instance is the target.
        ApplyLevelFromSource(writeAccess, instanceThatConnectedId, new ProductInstanceId(victimId));
    }

    private static void ApplyLevelFromSource(
        RepositoryWriteAccess writeAccess,
        ProductInstanceId targetId,
        ProductInstanceId sourceId)
    {
        if (!writeAccess.TryGetProductInstance(sourceId, out var source) ||
            !writeAccess.TryGetProductInstance(targetId, out var target))
        {
            // If either instance cannot be found through the write access, nothing is changed.
            return;
        }

        if (!source.TryGetPredefinedFacade<IProductCurrentLevel>(out var sourceLevel))
        {
            // With no level facade on the source, the target's LevelId is cleared, so the two
            // instances end up matching rather than the target keeping an old level.
            target
                .GetTransientFamilyEvenIfNotAttached<IProductCurrentLevel>()
                .EditableFacadeWithLockIgnoring()
                .ClearValue(l => l.LevelId);
            return;
        }

        target
            .GetTransientFamilyEvenIfNotAttached<IProductCurrentLevel>()
            .EditableFacadeWithLockIgnoring()
            .SetProperty(f => f.LevelId, sourceLevel.LevelId);
    }
}
