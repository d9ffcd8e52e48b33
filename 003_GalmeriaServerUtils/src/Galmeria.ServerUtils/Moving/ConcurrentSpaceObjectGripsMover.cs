/*
 * Routes a grip-move event to one of two movers, depending on whether the moved object is a
 * product instance or a predefined family. The product-instance mover receives the view, the grips
 * and the transform, while the family mover receives the transform and the additional parameters.
 * Repository write access is passed to both branches unchanged.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ServerUtils.Moving.DependencyProviders;
using Prisarix.Common.ValueObjects.Common;
using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Common.Guard;

namespace Galmeria.ServerUtils.Moving
{
  [InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
  internal sealed class ConcurrentSpaceObjectGripsMover : IConcurrentSpaceObjectGripsMover
  {
    private readonly IConcurrentPredefinedFamilySpaceObjectGripsMover _familyMover;
    private readonly IConcurrentProductInstanceSpaceObjectGripsMover _productInstanceMover;

    public ConcurrentSpaceObjectGripsMover(IConcurrentPredefinedFamilySpaceObjectGripsMover familyMover, IConcurrentProductInstanceSpaceObjectGripsMover productInstanceMover)
    {
      ThrowIf.Argument.IsNull(productInstanceMover, nameof(productInstanceMover));
      ThrowIf.Argument.IsNull(familyMover, nameof(familyMover));

      _familyMover = familyMover;
      _productInstanceMover = productInstanceMover;
    }

    public void GripMoved(RepositoryWriteAccess repositoryAccess, ProductInstanceOrFamilyId id, ViewId viewId, ConstantList<InstanceGrip> grips, TransformationMatrix transform,
      MovedObjectAdditionalParameters additionalParameters)
    {
      ThrowIf.Argument.IsNull(additionalParameters, nameof(additionalParameters));
      // Rejects default-constructed id and grips structs; grips is validated even when the id
      // turns out to be a family, whose branch ignores it.
      ThrowIf.Argument.IsStructNotInitialized(id.IsValid, nameof(id));
      ThrowIf.Argument.IsStructNotInitialized(grips.IsValid, nameof(grips));
      ThrowIf.Argument.IsNull(transform, nameof(transform));

      // Apply takes one handler per kind of id; viewId and grips reach only the instance handler,
      // and additionalParameters reaches only the family handler.
      id.Apply(
        productInstanceId => _productInstanceMover.GripMoved(repositoryAccess, productInstanceId, viewId, grips, transform),
        familyId => _familyMover.GripMoved(repositoryAccess, familyId, transform, additionalParameters));
    }
  }
}
