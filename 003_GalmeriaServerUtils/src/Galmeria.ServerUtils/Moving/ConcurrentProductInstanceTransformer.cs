/*
 * Reads and edits the transformation matrix stored on a product instance's predefined
 * space-graphic family. The data field id of that family's Transformation property is resolved
 * once in the constructor and reused for property lookups and for building instance field ids.
 * Each method first validates its arguments, then reaches the family through an OrThrow call that
 * fails when the instance lacks it. Edits go through the family's editable facade: TransformBy
 * composes with the stored matrix, SetTransformationMatrix replaces it, and
 * ClearTransformationMatrix removes the value.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.Interceptors;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.ObjectsProperties;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Services;
using Prisarix.Common.ValueObjects.Common;
using Galmeria.Geometry;
using Prisarix.Common.Guard;

namespace Galmeria.ServerUtils.Moving
{
  /// <summary>
  /// One instance per project lifetime scope, so the field id resolved below is shared by
  /// everything in that scope.
  /// </summary>
  [InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
  internal sealed class ConcurrentProductInstanceTransformer : IConcurrentProductInstanceTransformer
  {
    private readonly DataValueFieldId _transformationFieldId;
    public ConcurrentProductInstanceTransformer(IConcurrentFamilyFacadeFieldIdProvider familyFacadeFieldIdProvider)
    {
      ThrowIf.Argument.IsNull(familyFacadeFieldIdProvider, nameof(familyFacadeFieldIdProvider));

      // Maps the facade's Transformation property to its data field id; it is cached because the
      // property lookup and the instance field id below both need it.
      _transformationFieldId = familyFacadeFieldIdProvider.FromPredefinedFacade<ISpaceGraphicModel, TransformationMatrix>(f => f.Transformation);
    }

    public IReadOnlyPropertyInstance<TransformationMatrix> GetTransformationProperty(IReadOnlyProductInstance productInstance)
    {
      ThrowIf.Argument.IsNull(productInstance, nameof(productInstance));

      return productInstance.GetPredefinedFamilyOrThrow<ISpaceGraphicModel>().GetProperty<TransformationMatrix>(_transformationFieldId);
    }

    public InstanceFieldId GetTransformationInstanceFieldId(IReadOnlyProductInstance productInstance)
    {
      ThrowIf.Argument.IsNull(productInstance, nameof(productInstance));

      // Pairs the family's own id with the cached field id, so the result addresses this property
      // on this particular instance.
      return new InstanceFieldId(productInstance.GetPredefinedFamilyOrThrow<ISpaceGraphicModel>().Id, _transformationFieldId);
    }

    public void TransformBy(IProductInstance productInstance, TransformationMatrix transformationMatrix)
    {
      ThrowIf.Argument.IsNull(transformationMatrix, nameof(transformationMatrix));
      ThrowIf.Argument.IsNull(productInstance, nameof(productInstance));
      // The stored value becomes transformationMatrix * current value, with the argument on the
      // left; matrix products do not commute, so swapping the operands would apply the two
      // transforms in the other order.
      productInstance.GetPredefinedFamilyOrThrow<ISpaceGraphicModel>().EditableFacade()
        .SetProperty<TransformationMatrix>(m => m.Transformation, value => transformationMatrix * value);
    }

    public void ClearTransformationMatrix(IProductInstance productInstance)
    {
      ThrowIf.Argument.IsNull(productInstance, nameof(productInstance));

      productInstance.GetPredefinedFamilyOrThrow<ISpaceGraphicModel>().EditableFacade()
        .ClearValue<TransformationMatrix>(m => m.Transformation);
    }

    public void SetTransformationMatrix(IProductInstance productInstance, TransformationMatrix transformationMatrix)
    {
      ThrowIf.Argument.IsNull(transformationMatrix, nameof(transformationMatrix));
      ThrowIf.Argument.IsNull(productInstance, nameof(productInstance));

      productInstance.GetPredefinedFamilyOrThrow<ISpaceGraphicModel>().EditableFacade()
        .SetProperty(m => m.Transformation, transformationMatrix);
    }



    public TransformationMatrix GetTransformationMatrix(IReadOnlyProductInstance productInstance)
    {
      ThrowIf.Argument.IsNull(productInstance, nameof(productInstance));

      // Reads through the typed facade rather than the cached field id; both address the same
      // Transformation property.
      return productInstance.GetPredefinedFacadeOrThrow<ISpaceGraphicModel>().Transformation;
    }

    public FamilyId GetTransformationFamilyId(IReadOnlyProductInstance productInstance)
    {
      ThrowIf.Argument.IsNull(productInstance, nameof(productInstance));

      return productInstance.GetPredefinedFamilyOrThrow<ISpaceGraphicModel>().Id;
    }
  }
}
