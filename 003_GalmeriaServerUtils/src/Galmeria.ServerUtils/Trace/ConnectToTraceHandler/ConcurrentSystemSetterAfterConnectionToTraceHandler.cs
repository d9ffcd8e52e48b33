/*
 * Hands each connection event to CurrentSystemHelper.ApplySystemFromSource, passing the connecting
 * instance and the victim id unchanged; all of the work happens in that helper.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Utils;

namespace Galmeria.ServerUtils.Trace.ConnectToTraceHandler;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentSystemSetterAfterConnectionToTraceHandler : IConcurrentConnectionToTraceHandler
{
    public void Handle(
        RepositoryWriteAccess writeAccess,
        ProductInstanceId instanceThatConnectedId,
        InstanceId victimId)
    {
        CurrentSystemHelper.ApplySystemFromSource(writeAccess, instanceThatConnectedId, victimId);
    }
}
