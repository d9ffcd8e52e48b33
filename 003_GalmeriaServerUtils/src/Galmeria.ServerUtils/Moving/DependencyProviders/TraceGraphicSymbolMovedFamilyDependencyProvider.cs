/*
 * Applies GraphicSymbolMovedFamilyDependencyProvider's moved-family dependency logic to
 * ITraceGraphicSymbol families. Unlike the leader providers, this class is not sealed.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.SpaceModel;

namespace Galmeria.ServerUtils.Moving.DependencyProviders;

[InstancePerRequest(typeof(IProjectLifetimeTag))]
internal class TraceGraphicSymbolMovedFamilyDependencyProvider : GraphicSymbolMovedFamilyDependencyProvider<ITraceGraphicSymbol>
{
    /// <constructor />
    public TraceGraphicSymbolMovedFamilyDependencyProvider(
        IConcurrentProductInstanceTransformationProvider instanceTransformationProvider) : base(
        instanceTransformationProvider)
    {
        // Null is rejected here, after the base constructor has run with the same argument.
        Guard.ThrowIf.Argument.IsNull(instanceTransformationProvider, nameof(instanceTransformationProvider));
    }
}
