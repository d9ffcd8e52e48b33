/*
 * Applies a grip move to a predefined family. It fetches the family through the write access, then
 * passes the family, the move's extra parameters, the read side of the same access and the
 * transform to the injected family transformer.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ServerUtils.Moving.DependencyProviders;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.Moving;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentPredefinedFamilySpaceObjectGripsMover : IConcurrentPredefinedFamilySpaceObjectGripsMover {
    private readonly IConcurrentPredefinedFamilyTransformer _familyTransformer;

    public ConcurrentPredefinedFamilySpaceObjectGripsMover(IConcurrentPredefinedFamilyTransformer familyTransformer) {
        Guard.ThrowIf.Argument.IsNull(familyTransformer);
        _familyTransformer = familyTransformer;
    }

    public void GripMoved(RepositoryWriteAccess repositoryAccess, FamilyId familyId, TransformationMatrix transform, MovedObjectAdditionalParameters additionalParameters) {
        Guard.ThrowIf.Argument.IsNull(additionalParameters);
        Guard.ThrowIf.Argument.IsNull(transform);
        var family = repositoryAccess.GetPredefinedFamily(familyId);
        // The transform is handed on as received, not multiplied with the family's current matrix
        // as the product-instance mover does; any composing is up to whichever setter the
        // transformer selects.
        _familyTransformer.TransformBy(family, additionalParameters, repositoryAccess.ReadAccess, transform);
    }

}
