/*
 * Contract for reading a predefined family's transformation matrix and for transforming that
 * family; the transform call also takes repository read access and the additional move parameters.
 */
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Common.ValueObjects.Common;
using Galmeria.ServerUtils.Moving.DependencyProviders;

namespace Galmeria.ServerUtils.Moving
{
  public interface IConcurrentPredefinedFamilyTransformer
  {
    TransformationMatrix GetTransformationMatrix(IReadOnlyPredefinedFamily family);
    void TransformBy(IPredefinedFamily family, MovedObjectAdditionalParameters additionalParameters, IRepositoryReadAccess readAccess, TransformationMatrix transformationMatrix);
  }
}
