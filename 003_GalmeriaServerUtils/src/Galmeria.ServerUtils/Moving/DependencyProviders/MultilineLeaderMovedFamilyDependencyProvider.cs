/*
 * Applies LeaderMovedFamilyDependencyProvider's moved-family dependency logic to IMultilineLeader
 * families and adds only a null check on the transformation provider.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData.Leaders;
using Galmeria.ModelsRepository.SpaceModel;

namespace Galmeria.ServerUtils.Moving.DependencyProviders;

[InstancePerRequest(typeof(IProjectLifetimeTag))]
internal sealed class MultilineLeaderMovedFamilyDependencyProvider : LeaderMovedFamilyDependencyProvider<IMultilineLeader>
{
    /// <constructor />
    public MultilineLeaderMovedFamilyDependencyProvider(IConcurrentProductInstanceTransformationProvider instanceTransformationProvider):
        base(instanceTransformationProvider)
    {
        // Rejects a null transformation provider; the base constructor receives the argument
        // before this line runs.
        Guard.ThrowIf.Argument.IsNull(instanceTransformationProvider, nameof(instanceTransformationProvider));
    }
}
